/*
 * Tests the remaining ribbon commands with their dialogs answered in order by the handlers given
 * to Dialogs. Covered are creating a workshared local from a central, publishing a DWF hybrid
 * part, removing backup folders, the family inspector and deferred project upload. Some commands
 * are also checked through the "buttons" output, which reports each button as available or
 * unavailable for the active model.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Xunit;
using R = ICRevitUtils.ICRevitResources;

namespace ICRevitLink.Tests
{
	/// <summary>
	/// J8 to J12 and the rest of J2: create local, publish DWF, backup cleanup, family inspector and
	/// project upload, clicked on the ribbon with their dialogs answered.
	/// </summary>
	public class RibbonCommandTests
	{
		private const string Ini = "[PropertyMap]\nProject Information.Client Name=Client\n";

		/// <summary>
		/// Finds the control by Name (Single throws if it is absent or repeated), ticks it when it
		/// is a radio button, and closes the form with the given result.
		/// </summary>
		private static Action<Form> Pick(string controlName, DialogResult result)
		{
			return form =>
			{
				Control control = Dialogs.Controls(form).Single(c => c.Name == controlName);
				if (control is RadioButton)
				{
					((RadioButton)control).Checked = true;
				}
				Dialogs.Click(result)(form);
			};
		}

		private static string Central(AddInSession session)
		{
			string central = Path.Combine(session.Root, "ws", "central.rvt");
			// The model names itself as its central, which makes it a central; workset B starts
			// closed.
			return session.Write("ws/central.rvt", "<model central=\"" + central + "\"><workset name=\"A\"/><workset name=\"B\" open=\"false\"/><workset name=\"C\"/></model>");
		}

		[Fact]
		public void CreateLocalWritesTheLocalAndOpensItWithTheChosenWorksets()
		{
			using (AddInSession session = new AddInSession(Ini))
			{
				string central = Central(session);
				string local = Path.Combine(session.Root, "ws", "local.rvt");
				Action<Form> worksets = form =>
				{
					CheckedListBox list = Dialogs.Controls(form).OfType<CheckedListBox>().Single();
					for (int i = 0; i < list.Items.Count; ++i)
					{
						// Ticks every workset except A; the local then opens with the ticked ones,
						// so A ends up closed and B open.
						list.SetItemChecked(i, (string)list.Items[i] != "A");
					}
					Dialogs.Click(DialogResult.OK)(form);
				};
				// The four dialogs come in order: central picker, local save picker, open-option
				// choice, workset list.
				using (Dialogs dialogs = new Dialogs(Dialogs.File(central), Dialogs.File(local), Pick("rbSpecify", DialogResult.OK), worksets))
				{
					Assert.Equal("CreateLocal: Succeeded", session.Run("click CreateLocal"));
					Assert.Equal(4, dialogs.Seen.Count);
				}
				Assert.Equal(local, session.Host.ActiveDocument.PathName);
				Assert.Equal(central, ModelPathUtils.ConvertModelPathToUserVisiblePath(session.Host.ActiveDocument.GetWorksharingCentralModelPath()));
				Assert.Equal(new[] { "A:False", "B:True", "C:True" }, new FilteredWorksetCollector(session.Host.ActiveDocument).ToWorksets().Select(w => w.Name + ":" + w.IsOpen));
			}
		}

		[Fact]
		public void CreateLocalRefusesTheActiveModelANonCentralAndAnExistingLocal()
		{
			using (AddInSession session = new AddInSession(Ini))
			{
				string central = Central(session);
				string other = session.Write("ws/other.rvt", "<model/>");
				session.Run("open " + other);
				// Picking the active model as central gives a message and the central picker
				// again.
				using (Dialogs dialogs = new Dialogs(Dialogs.File(other), Dialogs.Click(DialogResult.OK)))
				{
					session.Run("click CreateLocal");
					Assert.Equal(new[] { R.STR_Title_SelectCentral, R.STR_Message_SelectOtherCentral, R.STR_Title_SelectCentral }, dialogs.Seen);
				}
				using (Dialogs dialogs = new Dialogs(Dialogs.File(session.Write("ws/plain.rvt", "<model/>")), Dialogs.Click(DialogResult.OK)))
				{
					session.Run("click CreateLocal");
					Assert.Equal(new[] { R.STR_Title_SelectCentral, R.STR_Error_IsNotCentral }, dialogs.Seen);
				}
				// Choosing an existing file as the local: Yes answers the replace prompt, then the
				// command refuses and reopens the save picker.
				using (Dialogs dialogs = new Dialogs(Dialogs.File(central), Dialogs.File(other), Dialogs.Click(DialogResult.Yes), Dialogs.Click(DialogResult.OK)))
				{
					session.Run("click CreateLocal");
					// The third window is the save dialog's own prompt to replace the file.
					Assert.Equal(new[] { R.STR_Title_SelectCentral, R.STR_Title_SaveLocal, R.STR_Message_SelectNewLocal, R.STR_Title_SaveLocal }, dialogs.Seen.Where((s, i) => i != 2));
				}
				// None of the refused attempts changed the active model.
				Assert.Equal(other, session.Host.ActiveDocument.PathName);
			}
		}

		/// <summary>
		/// A model saved into the vault and opened again, after its record was changed.
		/// </summary>
		private static string VaultModel(AddInSession session, string body, Action<System.Xml.Linq.XElement> change = null)
		{
			// The record is changed while the model is closed, so the add-in reads the changed
			// record when the model is opened again.
			session.Run("open " + session.Write("src/m.rvt", body));
			string path = Path.Combine(session.Workspace, "m.rvt");
			session.Run("saveas " + path);
			session.Run("close");
			session.Record(path, change);
			session.Run("open " + path);
			return path;
		}

		[Fact]
		public void PublishDwfWritesImportsAndAttachesTheHybridPart()
		{
			using (AddInSession session = new AddInSession(Ini))
			using (Dialogs dialogs = new Dialogs())
			{
				// hybridExt=dwf marks the model as hybrid, which is what enables PublishDWF.
				string path = VaultModel(session, "<model/>", r => r.SetAttributeValue("hybridExt", "dwf"));
				Assert.Equal("PublishDWF: Succeeded", session.Run("click PublishDWF"));
				Assert.True(File.Exists(path + ".dwf"));
				string part = (string)session.Record(path + ".dwf").Attribute("id");
				// The model record's hybridPart points at the id of the imported DWF record, and
				// the DWF record itself gets no reference.
				Assert.Equal(part, (string)session.Record(path).Element("hybridPart").Attribute("target"));
				Assert.Null(session.Record(path + ".dwf").Element("reference"));
				Assert.Empty(dialogs.Seen);
			}
		}

		[Fact]
		public void PublishDwfOfANonHybridModelIsUnavailableAndRefused()
		{
			using (AddInSession session = new AddInSession(Ini))
			using (Dialogs dialogs = new Dialogs())
			{
				string path = VaultModel(session, "<model/>");
				Assert.Contains("PublishDWF unavailable", session.Run("buttons"));
				string message = "";
				// Runs the unavailable command directly to check that it refuses with a message
				// and writes no DWF.
				new ICRevitCommands.ICRevitPublishDWF().Execute(new ExternalCommandData(new UIApplication(session.Host.Application)), ref message, new ElementSet());
				Assert.Equal(new[] { R.STR_ErrMsg_CurDocIsNotHybrid }, dialogs.Seen);
				Assert.False(File.Exists(path + ".dwf"));
			}
		}

		[Fact]
		public void CleanupRemovesTheBackupFoldersAndIsAvailableOnlyWhileOneExists()
		{
			using (AddInSession session = new AddInSession(Ini))
			{
				// Folder names derived from the model name "m", plus Revit_temp, all in the
				// model's workspace folder.
				string[] folders = new[] { "m_backup", "m_log", "Revit_temp" }.Select(f => Path.Combine(session.Workspace, f)).ToArray();
				foreach (string folder in folders)
				{
					session.Write(Path.Combine(folder, "x.txt"), "x");
				}
				// The central attribute makes the model workshared.
				VaultModel(session, "<model central=\"" + session.Root + "/central.rvt\"/>");
				Assert.Contains("CleanupBackup available", session.Run("buttons"));
				Assert.Equal("CleanupBackup: Succeeded", session.Run("click CleanupBackup"));
				Assert.DoesNotContain(folders, Directory.Exists);
				Assert.Contains("CleanupBackup unavailable", session.Run("buttons"));
			}
		}

		[Fact]
		public void FamilyInspectorListsTheFamiliesButNotForAFamilyDocument()
		{
			string[] rows = null;
			Action<Form> read = form =>
			{
				rows = Dialogs.Controls(form).OfType<ListView>().Single().Items.Cast<ListViewItem>()
					.Select(i => string.Join("|", i.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(c => c.Text))).OrderBy(r => r).ToArray();
				Dialogs.Click(DialogResult.Cancel)(form);
			};
			// The FamilyInspector registry option set to 1 turns the button on.
			using (AddInSession session = new AddInSession(Ini, "FamilyInspector", 1))
			using (Dialogs dialogs = new Dialogs(read))
			{
				VaultModel(session, "<model><family name=\"A1\" category=\"Title Blocks\"/><family name=\"Door\" category=\"Doors\"/>"
					+ "<instance family=\"A1\" name=\"A1\"/><instance family=\"A1\" name=\"A1\"/></model>");
				Assert.Equal("FamilyInspector: Succeeded", session.Run("click FamilyInspector"));
				// Rows are name, category and instance count, sorted: A1 has two instances, Door
				// none.
				Assert.Equal(new[] { "A1|Title Blocks|2", "Door|Doors|0" }, rows);
				// A family document (.rfa) makes the inspector unavailable.
				session.Run("open " + session.Write("src/door.rfa", "<model/>"));
				Assert.Contains("FamilyInspector unavailable", session.Run("buttons"));
			}
		}

		[Fact]
		public void ProjectUploadStoresTheDeferredContentOnce()
		{
			// The NoUploadOnSave option keeps saves from storing content, so the record has none
			// after saveas.
			using (AddInSession session = new AddInSession(Ini, "NoUploadOnSave", 1))
			{
				string path = VaultModel(session, "<model/>");
				Assert.Null(session.Record(path).Element("content"));
				session.Run("save");
				Assert.Contains("ProjectUpload available", session.Run("buttons"));
				Assert.Equal("ProjectUpload: Succeeded", session.Run("click ProjectUpload"));
				// The upload stores the content once as version 1, and the button turns
				// unavailable afterwards.
				Assert.Equal("1", (string)session.Record(path).Element("content").Attribute("version"));
				Assert.Contains("ProjectUpload unavailable", session.Run("buttons"));
			}
		}
	}
}
