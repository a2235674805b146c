using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using Autodesk.Revit.DB;
using Xunit;

namespace ICRevitLink.Tests
{
	/// <summary>
	/// J13 to J16, J21, J22 and the vault-document buttons of J2: the document events as the host
	/// raises them on models and a vault made here.
	/// </summary>
	public class DocumentEventTests
	{
		/// <summary>
		/// Maps model values to vault property names;
		/// SaveAsImportsWithPropertiesContentReferencesAndWorksets checks the four results, such as
		/// Client Name ACME becoming the Client property.
		/// </summary>
		private const string Ini = "[PropertyMap]\nProject Information.Client Name=Client\nTitleblock:A1.Drawn By=DrawnBy\n"
			+ "ViewSheet:A101.Sheet Name=SheetTitle,FromFile\n[Worksharing]\nEditableWorksets=Worksets\n";

		/// <summary>
		/// Imports work/linked.rvt, then saves src/new.rvt, a workshared model linking it, as work/new.rvt.
		/// </summary>
		internal static string ImportModel(AddInSession session)
		{
			// Opening, saving and closing linked.rvt inside the workspace gives it a vault record
			// before new.rvt links it, so the reference checked in
			// SaveAsImportsWithPropertiesContentReferencesAndWorksets can name that record's id.
			string linked = session.Write("work/linked.rvt", "<model/>");
			session.Run("open " + linked);
			session.Run("save");
			session.Run("close");
			// The central attribute makes the model workshared, and workset B is not editable,
			// which is why the Worksets property comes out as "A" alone.
			session.Run("open " + session.Write("src/new.rvt", "<model central=\"" + session.Root + "/central.rvt\">"
				+ "<projectinfo><param name=\"Client Name\">ACME</param></projectinfo><sheet number=\"A101\"><param name=\"Sheet Name\">Ground</param></sheet>"
				+ "<family name=\"A1\" category=\"Title Blocks\"/><instance family=\"A1\" name=\"A1\"><param name=\"Sheet Number\">A101</param>"
				+ "<param name=\"Drawn By\">JD</param></instance><link type=\"RevitLink\" path=\"" + linked + "\"/>"
				+ "<workset name=\"A\"/><workset name=\"B\" editable=\"false\"/></model>"));
			// Saving under the workspace folder is what gives new.rvt its vault record.
			string path = Path.Combine(session.Workspace, "new.rvt");
			Assert.Equal("saved as " + path, session.Run("saveas " + path));
			return path;
		}

		[Fact]
		public void SaveAsImportsWithPropertiesContentReferencesAndWorksets()
		{
			using (AddInSession session = new AddInSession(Ini))
			using (Dialogs dialogs = new Dialogs())
			{
				XElement record = session.Record(ImportModel(session));
				XElement linked = session.Record(Path.Combine(session.Workspace, "linked.rvt"));
				Assert.Equal(new[] { "ACME", "JD", "Ground", "A" }, new[] { "Client", "DrawnBy", "SheetTitle", "Worksets" }.Select(n => AddInSession.Property(record, n)));
				// Version 1 shows the save-as uploaded the file content once.
				Assert.Equal("1", (string)record.Element("content").Attribute("version"));
				XElement reference = record.Element("reference");
				Assert.Equal(new[] { "Model", (string)linked.Attribute("id") }, new[] { (string)reference.Attribute("type"), (string)reference.Attribute("target") });
				Assert.Empty(dialogs.Seen);
			}
		}

		[Theory]
		[InlineData(1, false)]
		[InlineData(2, true)]
		public void DeferredUploadHappensOnCloseOnlyWithoutNoUploadOnClose(int noUploadOnSave, bool uploadedOnClose)
		{
			using (AddInSession session = new AddInSession(Ini, "NoUploadOnSave", noUploadOnSave))
			{
				string path = ImportModel(session);
				// With NoUploadOnSave set, the save-as makes the record without content and leaves
				// the upload button enabled.
				Assert.Null(session.Record(path).Element("content"));
				Assert.Contains("ProjectUpload available", session.Run("buttons"));
				session.Run("close");
				Assert.Equal(uploadedOnClose, session.Record(path).Element("content") != null);
			}
		}

		[Fact]
		public void OpenWritesVaultValuesIntoTheModelUnlessTheRecordIsReadOnly()
		{
			using (AddInSession session = new AddInSession(Ini))
			using (Dialogs dialogs = new Dialogs())
			{
				string path = ImportModel(session);
				session.Run("close");
				// The vault value is changed while the model is closed, so only the next open can
				// bring it into the model.
				session.Record(path, r => r.Elements("property").First(p => (string)p.Attribute("name") == "Client").Value = "Vault Co");
				session.Run("open " + path);
				Assert.Equal("Vault Co", session.Parameter("Client Name"));
				session.Run("close");

				// Once the record is read-only, the open leaves the file's ACME in place and shows
				// only the read-only message, which Dialogs answers with Cancel.
				session.Record(path, r => r.SetAttributeValue("editable", "false"));
				session.Run("open " + path);
				Assert.Equal("ACME", session.Parameter("Client Name"));
				Assert.Equal(new[] { ICRevitUtils.ICRevitResources.STR_ErrMsg_CurDocIsReadOnly }, dialogs.Seen);
			}
		}

		[Fact]
		public void OpenRetargetsLinksToTheVaultOrIsCancelledOnNo()
		{
			using (AddInSession session = new AddInSession(Ini))
			using (Dialogs dialogs = new Dialogs(Dialogs.Click(DialogResult.No)))
			{
				string path = ImportModel(session);
				session.Run("close");
				string vaultLink = Path.Combine(session.Workspace, "linked.rvt");
				// Points the saved link outside the vault; the first open puts it back on the
				// vault copy without showing any window.
				File.WriteAllText(path, File.ReadAllText(path).Replace(vaultLink, session.Root + "/old/linked.rvt"));
				session.Run("open " + path);
				ExternalFileReference link = ExternalFileUtils.GetExternalFileReference(session.Host.ActiveDocument,
					ExternalFileUtils.GetAllExternalFileReferences(session.Host.ActiveDocument).Single());
				Assert.Equal(vaultLink, ModelPathUtils.ConvertModelPathToUserVisiblePath(link.GetAbsolutePath()));
				Assert.Equal(LinkedFileStatus.Loaded, link.GetLinkedFileStatus());
				session.Run("close");

				// The dialog answered No by the constructor's action belongs to this second open,
				// where the record is read-only: the links are not resolved and the host reports
				// the open as cancelled.
				File.WriteAllText(path, File.ReadAllText(path).Replace(vaultLink, session.Root + "/old/linked.rvt"));
				session.Record(path, r => r.SetAttributeValue("editable", "false"));
				Assert.StartsWith("open cancelled", session.Run("open " + path));
				Assert.Equal(new[] { ICRevitUtils.ICRevitResources.STR_ErrMsg_CantResolveRefs }, dialogs.Seen);
			}
		}

		[Fact]
		public void CommittedTransactionRefreshesSharedFlagAndEnablesCleanup()
		{
			using (AddInSession session = new AddInSession(Ini))
			{
				string path = ImportModel(session);
				session.Run("close");
				// A vault value that differs from the model makes the open write into it, so a
				// transaction is committed.
				session.Record(path, r => r.Elements("property").First(p => (string)p.Attribute("name") == "Client").Value = "Vault Co");
				Autodesk.Revit.UI.PushButton cleanup = session.Host.RibbonPanels.SelectMany(p => p.GetItems()).OfType<Autodesk.Revit.UI.PushButton>().Single(b => b.Name == "CleanupBackup");
				// Disabled first, so that the assertion below shows the open enabled it.
				cleanup.Enabled = false;
				session.Run("open " + path);
				Assert.True(cleanup.Enabled);
				// m_isShared is true because the model carries a central path.
				Assert.True(((ICRevitUtils.CurrentDocumentAttributes)StartupTests.Field(typeof(ICRevitUtils.ICRevitHandler), StartupTests.Handler(), "m_currentDocAttrs")).m_isShared);
			}
		}

		[Fact]
		public void AccessorAddInSilencesMessagesAndVaultUI()
		{
			using (AddInSession session = new AddInSession(Ini))
			using (Dialogs dialogs = new Dialogs())
			{
				string path = ImportModel(session);
				session.Run("close");
				// The same read-only open that shows a message in
				// OpenWritesVaultValuesIntoTheModelUnlessTheRecordIsReadOnly; with the Accessor
				// add-in loaded, no window may appear and the workspace UI is switched off.
				session.Record(path, r => r.SetAttributeValue("editable", "false"));
				Assert.EndsWith("Succeeded", session.Host.LoadAddIn(Path.Combine(AddInSession.OutDir, "Accessor.addin")));
				session.Run("open " + path);
				Assert.Empty(dialogs.Seen);
				Assert.Equal(0, StartupTests.WorkSpace().EnableUI);
			}
		}

		[Fact]
		public void VaultDocumentButtonsOnlyForAVaultModel()
		{
			using (AddInSession session = new AddInSession(Ini))
			{
				// The src folder is outside the workspace, so the model has no record until the
				// saveas below.
				session.Run("open " + session.Write("src/plain.rvt", "<model/>"));
				Assert.Contains("Properties unavailable", session.Run("buttons"));
				session.Run("saveas " + Path.Combine(session.Workspace, "plain.rvt"));
				Assert.Contains("Properties available", session.Run("buttons"));
			}
		}
	}
}
