/*
 * Tests synchronizing a workshared local with its central, and reload latest. Workshared imports a
 * central and its local into the vault. Each test then changes a record, runs "sync" or "reload"
 * and checks both records, the central file on disk or the vault workspace features. The
 * Worksharing ini section names the properties that receive the sync date, the reload date and the
 * editable worksets.
 */
using System;
using System.IO;
using System.Xml.Linq;
using BlueCieloECM.InnoCielo.Interop.AMLink;
using Xunit;

namespace ICRevitLink.Tests
{
	/// <summary>
	/// J17 to J19: synchronizing a workshared local with its central, and reload latest.
	/// </summary>
	public class WorksharingTests
	{
		/// <summary>
		/// The three numeric settings end up as vault workspace features; the first test checks the
		/// values they produce.
		/// </summary>
		private const string Ini = "[PropertyMap]\nProject Information.Client Name=Client\n[Settings]\nDateTimeFormat=yyyy-MM-dd\n"
			+ "[Worksharing]\nSynchronizedWithCentralDate=SyncDate\nReloadedLatestChangesDate=ReloadDate\nEditableWorksets=Worksets\n"
			+ "HideCentralIsReadOnly=5\nHideCentralGetWriteAccess=5\nUseUnderChangeToSynchronizeCentral=-3\n";

		/// <summary>
		/// Imports work/central.rvt, then opens work/local.rvt, its local, and imports it too.
		/// </summary>
		private static string[] Workshared(AddInSession session, bool importCentral = true)
		{
			// Both files name the same central path, which makes the second a local of the first.
			string central = Path.Combine(session.Workspace, "central.rvt");
			session.Write("work/central.rvt", "<model central=\"" + central + "\"><projectinfo><param name=\"Client Name\">Central Co</param></projectinfo></model>");
			// Without the import the central stays outside the vault, so sync writes to the file
			// directly.
			if (importCentral)
			{
				session.Run("open " + central);
				session.Run("save");
				session.Run("close");
			}
			string local = session.Write("work/local.rvt", "<model central=\"" + central + "\"><projectinfo><param name=\"Client Name\">Local Co</param></projectinfo>"
				+ "<workset name=\"A\"/><workset name=\"B\" editable=\"false\"/></model>");
			session.Run("open " + local);
			session.Run("save");
			return new[] { central, local };
		}

		[Fact]
		public void SyncTakesAWorkingCopyOfAReadOnlyCentralAndUpdatesBothRecords()
		{
			using (AddInSession session = new AddInSession(Ini))
			using (Dialogs dialogs = new Dialogs())
			{
				string[] paths = Workshared(session);
				session.Record(paths[0], r => r.SetAttributeValue("editable", "false"));
				// Seeds SyncDate with "never" so the test can see it replaced by today's date in
				// yyyy-MM-dd.
				session.Record(paths[1], r => r.Add(new XElement("property", new XAttribute("name", "SyncDate"), new XAttribute("type", "String"), "never")));

				Assert.StartsWith("synchronized", session.Run("sync SaveLocalAfter"));
				XElement central = session.Record(paths[0]);
				XElement local = session.Record(paths[1]);
				Assert.Equal("true", (string)central.Attribute("editable"));
				// The central gets the local's Client value, only the editable workset A, and a
				// second content version.
				Assert.Equal(new[] { "Local Co", "A", "2" }, new[] { AddInSession.Property(central, "Client"), AddInSession.Property(central, "Worksets"), (string)central.Element("content").Attribute("version") });
				Assert.Equal(DateTime.Now.ToString("yyyy-MM-dd"), AddInSession.Property(local, "SyncDate"));
				Assert.Equal("2", (string)local.Element("content").Attribute("version"));
				IAMLinkWorkSpace11 workSpace = StartupTests.WorkSpace();
				Assert.Equal(new object[] { 1, 2, 0 }, new[] { workSpace.get_FeatureValue(amlinkFeature.amlinkFeatureCacheAccessErrorHide),
					workSpace.get_FeatureValue(amlinkFeature.amlinkFeatureWriteAccessErrorHide), workSpace.get_FeatureValue(amlinkFeature.amlinkFeatureUnderchangeSyncCentral) });
				Assert.Empty(dialogs.Seen);
			}
		}

		[Fact]
		public void SyncIsCancelledWhenTheCentralIsLockedAndUntouchedOutsideTheVault()
		{
			using (AddInSession session = new AddInSession(Ini))
			{
				string[] paths = Workshared(session);
				session.Record(paths[0], r => r.SetAttributeValue("locked", "true"));
				// Keeps the central's text to prove a cancelled sync left the file untouched.
				string before = File.ReadAllText(paths[0]);
				Assert.StartsWith("sync cancelled", session.Run("sync"));
				Assert.Equal(before, File.ReadAllText(paths[0]));
			}
			using (AddInSession session = new AddInSession(Ini))
			{
				string[] paths = Workshared(session, false);
				Assert.StartsWith("synchronized", session.Run("sync"));
				Assert.Contains("Local Co", File.ReadAllText(paths[0]));
			}
		}

		[Fact]
		public void ReloadLatestStampsTheActiveModelsRecordExceptOn2013()
		{
			using (AddInSession session = new AddInSession(Ini))
			{
				string[] paths = Workshared(session);
				session.Run("reload");
				Assert.NotNull(AddInSession.Property(session.Record(paths[1]), "ReloadDate"));
			}
			// REVIT_VERSION set to 2013 makes the session behave as that version, where reload
			// must not stamp ReloadDate.
			Environment.SetEnvironmentVariable("REVIT_VERSION", "2013");
			try
			{
				using (AddInSession session = new AddInSession(Ini))
				{
					string[] paths = Workshared(session);
					session.Run("reload");
					Assert.Null(AddInSession.Property(session.Record(paths[1]), "ReloadDate"));
				}
			}
			finally
			{
				// Setting the variable to null removes it, so later tests run without it.
				Environment.SetEnvironmentVariable("REVIT_VERSION", null);
			}
		}
	}
}
