namespace ICRevitForms
{
	using System;
	using System.Windows.Forms;
    using Autodesk.Revit.Attributes;
    using Autodesk.Revit.DB;
    using Autodesk.Revit.UI;
	using BlueCieloECM.InnoCielo.Interop.AMLink;
	using ICRevitApplication;
    using ICRevitUtils;

	/// <summary>
	/// The window handle and progress bar let a command report progress.
	/// </summary>
	public delegate void DoCommand(Document RevitDoc, IntPtr hWnd, System.Windows.Forms.ProgressBar progBar, UIApplication revitApp);

	/// <summary>
	/// Base of the ribbon commands. Execute hands the active document, the link handler and the
	/// document's vault record to CommandHandler, inside a progress form when ShowProgressBar asks
	/// for one. A document that the vault does not hold is refused unless LinkDocCanBeNull.
	/// </summary>
	public abstract class CICRevitCommandHandler : IExternalCommand
	{
		public abstract void CommandHandler(Document revitDoc, ComObject<AMLinkDocument> linkDoc, ICRevitHandler linkHandler, UIApplication revitApp);

		public virtual bool ShowProgressBar()
		{
			return false;
		}

		public virtual bool LinkDocCanBeNull()
		{
			return false;
		}

		public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
		{
			UIApplication revitApp = commandData.Application;
			UIDocument uiDoc = revitApp.ActiveUIDocument;
			Document revitDoc = (uiDoc == null) ? null : uiDoc.Document;
			try
			{
				if (ShowProgressBar())
				{
					new ICRevitProgressForm(new DoCommand(RunCommand), revitDoc, revitApp).RunCommand();
				}
				else
				{
					RunCommand(revitDoc, IntPtr.Zero, null, revitApp);
				}
			}
			catch (Exception ex)
			{
				if (!ICRevitExtApp.GetLinkHandler().SilentMode)
					MessageBox.Show(ex.Message, ex.Source, MessageBoxButtons.OK, MessageBoxIcon.Error);
				message = ex.Message;
				return Result.Failed;
			}
			return Result.Succeeded;
		}

		private void RunCommand(Document revitDoc, IntPtr hWnd, ProgressBar progBar, UIApplication revitApp)
		{
			ICRevitHandler linkHandler = ICRevitExtApp.GetLinkHandler(hWnd, progBar);
			try
			{
				using (ComObject<AMLinkDocument> linkDoc = linkHandler.GetLinkDocument(revitDoc))
				{
					if (linkDoc.IsNull && !LinkDocCanBeNull())
					{
						throw new ICRevitError(ICRevitResources.STR_ErrMsg_CurDocIsNotInVault);
					}
					CommandHandler(revitDoc, linkDoc, linkHandler, revitApp);
				}
			}
			finally
			{
				ICRevitExtApp.FreeLinkHandler();
			}
		}
	}
}
