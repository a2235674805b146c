/*
 * Each class is a Revit command built on CICRevitCommandHandler, which passes CommandHandler the
 * Revit document, the link document wrapper, the shared link handler and the UI application. Every
 * command overrides ShowProgressBar to return true. Commands that change linked data pass the
 * boolean result of a handler call to ApplayChangesToDbase, so that result decides whether the
 * link document's changes are applied. ICRevitCreateLocal alone allows a null link document and
 * never touches linkDoc.
 */
namespace ICRevitCommands
{
	using Autodesk.Revit.DB;
	using Autodesk.Revit.UI;
	using ICRevitForms;

	using BlueCieloECM.InnoCielo.Interop.AMLink;
	using ICRevitUtils;

	/// <summary>
	/// PropertiesToFile
	/// </summary>
	[
		Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual),
		Autodesk.Revit.Attributes.Regeneration(Autodesk.Revit.Attributes.RegenerationOption.Manual)
	]
	public class ICRevitPropsToFile: CICRevitCommandHandler
	{
		/// <summary>
		/// Writes the vault's property values into the model. The sync result decides whether the
		/// vault changes are committed.
		/// </summary>
		public override void CommandHandler(Document revitDoc, ComObject<AMLinkDocument> linkDoc, ICRevitHandler linkHandler, UIApplication revitApp)
		{
			// The boolean result of SyncProperties goes straight to ApplayChangesToDbase, so a
			// failed or declined sync passes false.
			linkDoc.RawType.ApplayChangesToDbase(linkHandler.SyncProperties(revitDoc, linkDoc, ICRevitHandler.PropActionDir.ToFile));
		}
		public override bool ShowProgressBar()
		{
			return true;
		}
	}

	/// <summary>
	/// PropertiesFromFile
	/// </summary>
	[
		Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.ReadOnly),
		Autodesk.Revit.Attributes.Regeneration(Autodesk.Revit.Attributes.RegenerationOption.Manual)
	]
	public class ICRevitPropsFromFile: CICRevitCommandHandler
		{
		/// <summary>
		/// Stores the model's property values in the vault. It only reads the model, so the ReadOnly
		/// transaction mode suits it.
		/// </summary>
		public override void CommandHandler(Document revitDoc, ComObject<AMLinkDocument> linkDoc, ICRevitHandler linkHandler, UIApplication revitApp)
		{
			linkDoc.RawType.ApplayChangesToDbase(linkHandler.SyncProperties(revitDoc, linkDoc, ICRevitHandler.PropActionDir.FromFile));
		}
		public override bool ShowProgressBar()
		{
			return true;
		}
	}

	/// <summary>
	/// Properties
	/// </summary>
	[
		Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual),
		Autodesk.Revit.Attributes.Regeneration(Autodesk.Revit.Attributes.RegenerationOption.Manual)
	]
	public class ICRevitProperties: CICRevitCommandHandler
	{
		public override void CommandHandler(Document revitDoc, ComObject<AMLinkDocument> linkDoc, ICRevitHandler linkHandler, UIApplication revitApp)
		{
			// First pulls values from the file and applies or discards the result. The dialog's
			// answer then decides both the sync back to the file and the second apply. Cancelling
			// the dialog discards the dialog edits but keeps the first apply. The result of the
			// second SyncProperties is not used.
			bool bAccept = linkHandler.SyncProperties(revitDoc, linkDoc, ICRevitHandler.PropActionDir.FromFile);
			linkDoc.RawType.ApplayChangesToDbase(bAccept);
			bAccept = linkHandler.RunPropertyDialog(linkDoc);
			if (bAccept)
				linkHandler.SyncProperties(revitDoc, linkDoc, ICRevitHandler.PropActionDir.ToFile);
			linkDoc.RawType.ApplayChangesToDbase(bAccept);
		}
		public override bool ShowProgressBar()
		{
			return true;
		}
	}

	/// <summary>
	/// ReferencedDocuments
	/// </summary>
	[
		Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.ReadOnly),
		Autodesk.Revit.Attributes.Regeneration(Autodesk.Revit.Attributes.RegenerationOption.Manual)
	]
	public class ICRevitReferencedDocuments: CICRevitCommandHandler
		{
		public override void CommandHandler(Document revitDoc, ComObject<AMLinkDocument> linkDoc, ICRevitHandler linkHandler, UIApplication revitApp)
		{
			// Opens the handler's common dialog in AssemblyStructure mode; nothing is written
			// back, which fits the ReadOnly transaction mode.
			linkHandler.RunLinkCommonDialog(linkDoc, LinkCommonDialogType.AssemblyStructure);
		}
		public override bool ShowProgressBar()
		{
			return true;
		}
	}

	/// <summary>
	/// ShowWhereUsed
	/// </summary>
	[
		Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.ReadOnly),
		Autodesk.Revit.Attributes.Regeneration(Autodesk.Revit.Attributes.RegenerationOption.Manual)
	]
	public class ICRevitShowWhereUsed: CICRevitCommandHandler
	{
		public override void CommandHandler(Document revitDoc, ComObject<AMLinkDocument> linkDoc, ICRevitHandler linkHandler, UIApplication revitApp)
		{
			// Same dialog as the referenced-documents command, opened in WhereUsed mode.
			linkHandler.RunLinkCommonDialog(linkDoc, LinkCommonDialogType.WhereUsed);
		}
		public override bool ShowProgressBar()
		{
			return true;
		}
	}

	/// <summary>
	/// CreateLocal
	/// </summary>
	[
		Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual),
		Autodesk.Revit.Attributes.Regeneration(Autodesk.Revit.Attributes.RegenerationOption.Manual)
	]
	public class ICRevitCreateLocal: CICRevitCommandHandler
	{
		public override void CommandHandler(Document revitDoc, ComObject<AMLinkDocument> linkDoc, ICRevitHandler linkHandler, UIApplication revitUIApp)
		{
			// Uses only the Revit document and the UI application; LinkDocCanBeNull returns true
			// for this command, so linkDoc may be null here.
			linkHandler.CreateLocalCopyForCentral(revitDoc, revitUIApp);
		}
		public override bool ShowProgressBar()
		{
			return true;
		}
		public override bool LinkDocCanBeNull()
		{
			return true;
		}
	}

	/// <summary>
	/// Publish Document as DWF
	/// </summary>
	[
		Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual),
		Autodesk.Revit.Attributes.Regeneration(Autodesk.Revit.Attributes.RegenerationOption.Manual)
	]
	public class ICRevitPublishDWF: CICRevitCommandHandler
	{
		public override void CommandHandler(Document revitDoc, ComObject<AMLinkDocument> linkDoc, ICRevitHandler linkHandler, UIApplication revitApp)
		{
			// The export result is what ApplayChangesToDbase receives, so a failed export passes
			// false.
			linkDoc.RawType.ApplayChangesToDbase(linkHandler.ExportToHybridDWF(revitDoc, linkDoc));
		}
		public override bool ShowProgressBar()
		{
			return true;
		}
	}
}
