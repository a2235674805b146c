/*
 * Tests exporting from a vault model. Each test starts an AddInSession with a property map and an
 * ImportExport section and imports a model through DocumentEventTests.ImportModel. It then runs
 * the host's "export" command and checks three things: the vault records as XML, the lines the
 * sync helper logged, and the windows captured by Dialogs.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using BlueCieloECM.InnoCielo.Interop.AMLink;
using Xunit;

namespace ICRevitLink.Tests
{
	/// <summary>
	/// J20: exporting a vault model imports the exported files, references them where the vault's
	/// ini asks for it, and starts the sync helper for DWG.
	/// </summary>
	public class ExportTests
	{
		/// <summary>
		/// ReferencesFor=DWG is what makes DWG exports referenced from the model record; the DWF
		/// export in the second test is not listed, so it gets no references.
		/// </summary>
		private const string Ini = "[PropertyMap]\nProject Information.Client Name=Client\n[ImportExport]\nReferencesFor=DWG\n";

		private static string[] Exported(XElement record)
		{
			// Ordinal sort fixes the order for the assertions: "plan-A101.dwg" comes before
			// "plan.dwg" because '-' (0x2D) sorts before '.' (0x2E).
			return record.Elements("reference").Where(r => (string)r.Attribute("type") == "Exported").Select(r => (string)r.Attribute("name")).OrderBy(n => n, StringComparer.Ordinal).ToArray();
		}

		[Fact]
		public void DwgExportImportsTheFilesReferencesThemAndRunsTheHelper()
		{
			using (AddInSession session = new AddInSession(Ini))
			using (Dialogs dialogs = new Dialogs())
			{
				string path = DocumentEventTests.ImportModel(session);
				string folder = Path.Combine(session.Workspace, "exp");
				Assert.Equal("exported DWG " + folder + "/plan", session.Run("export DWG " + folder + " plan"));

				foreach (string file in new[] { "plan.dwg", "plan-A101.dwg" })
				{
					// Both the main export and the per-sheet file must be imported as version 1.
					Assert.Equal("1", (string)session.Record(Path.Combine(folder, file)).Element("content").Attribute("version"));
				}
				XElement record = session.Record(path);
				Assert.Equal(new[] { "plan-A101.dwg", "plan.dwg" }, Exported(record));
				// The model's existing Model reference must stay, exactly once, beside the new
				// Exported ones.
				Assert.Single(record.Elements("reference").Where(r => (string)r.Attribute("type") == "Model"));
				string line = session.SyncLog(1)[0];
				Assert.StartsWith("BCLinkSync: 10000 \"\" SyncRefsFromFile,CleanUpRefTree \"", line);
				Assert.Contains("\"" + folder + "/plan.dwg\"", line);
				Assert.Contains("\"" + folder + "/plan-A101.dwg\"", line);
				Assert.Empty(dialogs.Seen);
			}
		}

		[Fact]
		public void UnlistedFormatImportsWithoutReferencesAndAnEmptyPlaceholderIsRevoked()
		{
			using (AddInSession session = new AddInSession(Ini))
			{
				string path = DocumentEventTests.ImportModel(session);
				// An empty file at the export's target name, registered as a vault document, so
				// the test can see how the export treats it.
				string placeholder = session.Write("work/exp/plan", "");
				new AMLinkWorkSpaceClass().CreateAMLinkDocFromPathEx(placeholder, "", false);

				session.Run("export DWF " + Path.GetDirectoryName(placeholder) + " plan");
				Assert.NotNull(session.Record(placeholder + ".dwf").Element("content"));
				Assert.Empty(Exported(session.Record(path)));
				Assert.Equal("true", (string)session.Record(placeholder).Attribute("revoked"));
				// Gives a late-starting helper time to log before the check that nothing was
				// logged.
				Thread.Sleep(500);
				Assert.Empty(session.SyncLog(0));
			}
		}

		[Fact]
		public void ReadOnlyModelRecordGetsAWorkingCopyOrTheUserIsTold()
		{
			using (AddInSession session = new AddInSession(Ini))
			using (Dialogs dialogs = new Dialogs())
			{
				string path = DocumentEventTests.ImportModel(session);
				string folder = Path.Combine(session.Workspace, "exp");
				// A read-only record must be turned into a working copy (editable back to true)
				// before references are added.
				session.Record(path, r => r.SetAttributeValue("editable", "false"));
				session.Run("export DWG " + folder + " plan");
				Assert.Equal(2, Exported(session.Record(path)).Length);
				Assert.Equal("true", (string)session.Record(path).Attribute("editable"));

				// A locked record cannot take a working copy, so the export still succeeds and its
				// file is imported, but the references stay those of the first export and the user
				// gets one message.
				session.Record(path, r => r.SetAttributeValue("locked", "true"));
				Assert.StartsWith("exported", session.Run("export DWG " + folder + " second"));
				Assert.Equal(new[] { "plan-A101.dwg", "plan.dwg" }, Exported(session.Record(path)));
				Assert.NotNull(session.Record(Path.Combine(folder, "second.dwg")).Element("content"));
				Assert.Equal(new[] { ICRevitUtils.ICRevitResources.STR_ErrMsg_NoRefUpdateOnReadOnly }, dialogs.Seen);
				// One helper line per export: the helper still ran for the second, locked export.
				Assert.Equal(2, session.SyncLog(2).Length);
			}
		}
	}
}
