/*
 * Tests the vault property commands on the ribbon: reading model values into the vault record,
 * writing record values into the model, the editable property dialog, and the reference lists.
 * Most tests build a two-sheet model with SheetsModel, edit its record through session.Record to
 * set up a case, click a command and compare model parameters, record properties and the windows
 * Dialogs captured.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Xunit;

namespace ICRevitLink.Tests
{
	/// <summary>
	/// J3 to J7: the vault property commands and the vault's dialogs, clicked on the ribbon.
	/// </summary>
	public class PropertyCommandTests
	{
		/// <summary>
		/// Maps three project parameters and the per-sheet Sheet Name onto vault properties; the
		/// Sheets.Title target ends up as the "Sheets" column of the multi-sheet table.
		/// DateTimeFormat is used both to parse Issue Date text and to write dates back.
		/// </summary>
		private const string Ini = "[PropertyMap]\nProject Information.Client Name=Client\nProject Information.Project Number=Number\n"
			+ "Project Information.Issue Date=IssueDate\nMultiple Sheets.Sheet Name=Sheets.Title\n[Settings]\nDateTimeFormat=dd.MM.yyyy\n";

		/// <summary>
		/// A model of two sheets saved into the vault, its record taking multi-sheet tables.
		/// </summary>
		private static string SheetsModel(AddInSession session, string issueDate)
		{
			// Project Number is marked read-only, which the write-back test relies on.
			session.Run("open " + session.Write("src/sheets.rvt", "<model><projectinfo><param name=\"Client Name\">ACME</param>"
				+ "<param name=\"Project Number\" readonly=\"true\">P-1</param><param name=\"Issue Date\">" + issueDate + "</param></projectinfo>"
				+ "<sheet number=\"A101\"><param name=\"Sheet Name\">Ground</param></sheet><sheet number=\"A102\"><param name=\"Sheet Name\">First</param></sheet></model>"));
			string path = Path.Combine(session.Workspace, "sheets.rvt");
			session.Run("saveas " + path);
			// Marking the record multi-sheet is what makes the commands keep a table row per
			// sheet.
			session.Record(path, r => r.SetAttributeValue("multiSheet", "true"));
			return path;
		}

		private static XElement Property(XElement record, string name)
		{
			// Single throws when the record has no such property or has it twice.
			return record.Elements("property").Single(p => (string)p.Attribute("name") == name);
		}

		private static string SheetName(AddInSession session, string number)
		{
			// Reads the sheet's name from the active model, not from the record.
			return new FilteredElementCollector(session.Host.ActiveDocument).OfClass(typeof(ViewSheet)).ToElements()
				.Cast<ViewSheet>().Single(s => s.SheetNumber == number).GetParameters("Sheet Name")[0].AsString();
		}

		[Fact]
		public void FromFileStoresModelValuesAndAMultiSheetRowPerSheet()
		{
			using (AddInSession session = new AddInSession(Ini))
			using (Dialogs dialogs = new Dialogs())
			{
				string path = SheetsModel(session, "13.12.2026");
				// Seeds IssueDate as a DateTime so the test can see the file's text converted:
				// "13.12.2026" read with dd.MM.yyyy becomes "2026-12-13T00:00:00".
				session.Record(path, r => { Property(r, "IssueDate").Value = "2000-01-01T00:00:00"; Property(r, "IssueDate").SetAttributeValue("type", "DateTime"); });
				Assert.Equal("PropsFromFile: Succeeded", session.Run("click PropsFromFile"));
				XElement record = session.Record(path);
				Assert.Equal(new[] { "ACME", "P-1" }, new[] { AddInSession.Property(record, "Client"), AddInSession.Property(record, "Number") });
				Assert.Equal(new[] { "DateTime", "2026-12-13T00:00:00" }, new[] { (string)Property(record, "IssueDate").Attribute("type"), Property(record, "IssueDate").Value });
				XElement table = record.Element("stream").Element("table");
				Assert.Equal("Revit Link", (string)table.Attribute("application"));
				// Each row is keyed by sheet number and its Sheets cell holds that sheet's name.
				Assert.Equal(new[] { "A101:Ground", "A102:First" }, table.Elements("row").Select(r => (string)r.Attribute("id") + ":"
					+ r.Elements("cell").Single(c => (string)c.Attribute("column") == "Sheets").Value).OrderBy(s => s));
				Assert.Empty(dialogs.Seen);
			}
		}

		[Fact]
		public void DateTextThatDoesNotFitTheFormatIsStoredAsText()
		{
			using (AddInSession session = new AddInSession(Ini))
			{
				// "soon" cannot be parsed with dd.MM.yyyy, so the property's type falls back to
				// String.
				string path = SheetsModel(session, "soon");
				session.Record(path, r => { Property(r, "IssueDate").Value = "2000-01-01T00:00:00"; Property(r, "IssueDate").SetAttributeValue("type", "DateTime"); });
				session.Run("click PropsFromFile");
				Assert.Equal(new[] { "String", "soon" }, new[] { (string)Property(session.Record(path), "IssueDate").Attribute("type"), Property(session.Record(path), "IssueDate").Value });
			}
		}

		[Fact]
		public void ToFileWritesVaultValuesAndTheMultiSheetTableIntoTheModel()
		{
			using (AddInSession session = new AddInSession(Ini))
			using (Dialogs dialogs = new Dialogs())
			{
				string path = SheetsModel(session, "13.12.2026");
				session.Run("click PropsFromFile");
				// Saving after PropsFromFile leaves the model unmodified, so the later IsModified
				// check proves PropsToFile changed it.
				session.Run("save");
				session.Record(path, r =>
				{
					Property(r, "Client").Value = "Vault Co";
					Property(r, "Number").Value = "X-9";
					Property(r, "IssueDate").Value = "2027-01-02T00:00:00";
					Property(r, "IssueDate").SetAttributeValue("type", "DateTime");
					r.Descendants("row").Single(row => (string)row.Attribute("id") == "A101").Elements("cell").Single(c => (string)c.Attribute("column") == "Sheets").Value = "Basement";
				});
				Assert.Equal("PropsToFile: Succeeded", session.Run("click PropsToFile"));
				// Project Number keeps P-1 because the parameter is read-only; the date is written
				// with the ini format, 2027-01-02 giving "02.01.2027".
				Assert.Equal(new[] { "Vault Co", "P-1", "02.01.2027" }, new[] { session.Parameter("Client Name"), session.Parameter("Project Number"), session.Parameter("Issue Date") });
				Assert.Equal(new[] { "Basement", "First" }, new[] { SheetName(session, "A101"), SheetName(session, "A102") });
				Assert.True(session.Host.ActiveDocument.IsModified);
				Assert.Empty(dialogs.Seen);

				// A read-only record makes PropsToFile fail without touching the model, leaving
				// "Vault Co".
				session.Record(path, r => r.SetAttributeValue("editable", "false"));
				session.Record(path, r => Property(r, "Client").Value = "Other Co");
				Assert.StartsWith("PropsToFile: Failed", session.Run("click PropsToFile"));
				Assert.Equal("Vault Co", session.Parameter("Client Name"));
				Assert.Equal(new[] { ICRevitUtils.ICRevitResources.STR_ErrMsg_CurDocIsReadOnly }, dialogs.Seen);
			}
		}

		[Fact]
		public void PropertyDialogEditsReachTheModelOnOkOnly()
		{
			string shown = null;
			// Records what the grid showed for Client before overwriting it, so the second opening
			// can prove the cancelled edit left no trace.
			Action<Form> edit = form =>
			{
				DataGridView grid = Dialogs.Controls(form).OfType<DataGridView>().Single();
				DataGridViewRow client = grid.Rows.Cast<DataGridViewRow>().Single(r => (string)r.Cells[0].Value == "Client");
				shown = (string)client.Cells[1].Value;
				client.Cells[1].Value = "Dialog Co";
			};
			using (AddInSession session = new AddInSession(Ini))
			using (Dialogs dialogs = new Dialogs(form => { edit(form); Dialogs.Click(DialogResult.Cancel)(form); }, form => { edit(form); Dialogs.Click(DialogResult.OK)(form); }))
			{
				string path = SheetsModel(session, "13.12.2026");
				Assert.Equal("Properties: Succeeded", session.Run("click Properties"));
				Assert.Equal(new[] { "ACME", "ACME" }, new[] { session.Parameter("Client Name"), AddInSession.Property(session.Record(path), "Client") });
				Assert.Equal("Properties: Succeeded", session.Run("click Properties"));
				// The second dialog still showed ACME, so the cancelled edit reached neither the
				// model nor the record.
				Assert.Equal(new[] { "ACME", "Dialog Co", "Dialog Co" }, new[] { shown, session.Parameter("Client Name"), AddInSession.Property(session.Record(path), "Client") });
			}
		}

		[Fact]
		public void StructureAndWhereUsedListTheReferencesAndCancelQuietly()
		{
			string[] listed = null;
			Action<Form> read = form =>
			{
				// Takes the listed item texts and then cancels; cancelling must still report
				// Succeeded.
				listed = Dialogs.Controls(form).OfType<ListView>().Single().Items.Cast<ListViewItem>().Select(i => i.Text).ToArray();
				Dialogs.Click(DialogResult.Cancel)(form);
			};
			using (AddInSession session = new AddInSession(Ini))
			using (Dialogs dialogs = new Dialogs(read, read))
			{
				DocumentEventTests.ImportModel(session);
				Assert.Equal("ReferencedDocuments: Succeeded", session.Run("click ReferencedDocuments"));
				// ImportModel gives a model that references linked.rvt; opening linked.rvt then
				// shows new.rvt as where it is used.
				Assert.Equal(new[] { "linked.rvt" }, listed);
				session.Run("close");
				session.Run("open " + Path.Combine(session.Workspace, "linked.rvt"));
				Assert.Equal("ShowWhereUsed: Succeeded", session.Run("click ShowWhereUsed"));
				Assert.Equal(new[] { "new.rvt" }, listed);
				Assert.Equal(new[] { "VaultListDialog", "VaultListDialog" }, dialogs.Seen);
			}
		}

		[Fact]
		public void CommandOnAModelTheVaultDoesNotHoldIsRefused()
		{
			using (AddInSession session = new AddInSession(Ini))
			using (Dialogs dialogs = new Dialogs())
			{
				session.Run("open " + session.Write("src/plain.rvt", "<model><projectinfo><param name=\"Client Name\">ACME</param></projectinfo></model>"));
				string message = "";
				// Runs the command directly so the refusal can be checked for a model the vault
				// does not hold; it must fail, show one message and leave the model unmodified.
				Result result = new ICRevitCommands.ICRevitPropsToFile().Execute(new ExternalCommandData(new UIApplication(session.Host.Application)), ref message, new ElementSet());
				Assert.Equal(Result.Failed, result);
				Assert.Equal(new[] { ICRevitUtils.ICRevitResources.STR_ErrMsg_CurDocIsNotInVault }, dialogs.Seen);
				Assert.False(session.Host.ActiveDocument.IsModified);
			}
		}
	}
}
