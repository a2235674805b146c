/*
 * Tests add-in start-up and shut-down through the host. Because none of this state is public,
 * reflection helpers reach into the add-in's handler for its vault workspace and into the host's
 * controlled application for its event handlers. WorksharingTests reuses WorkSpace to read vault
 * feature values.
 */
using System.Collections;
using System.Linq;
using System.Reflection;
using BlueCieloECM.InnoCielo.Interop.AMLink;
using RevitHost;
using Xunit;

namespace ICRevitLink.Tests
{
	/// <summary>
	/// J1: the host loads the add-in through its manifest; start-up connects to the vault, builds the
	/// ribbon and attaches the events; shut-down detaches them.
	/// </summary>
	public class StartupTests
	{
		[Fact]
		public void StartConnectsBuildsRibbonAndAttachesEventsUntilShutdown()
		{
			using (AddInSession session = new AddInSession())
			{
				Assert.Equal("add-in ICRevitApplication.ICRevitExtApp: Succeeded", session.StartOutput);
				IAMLinkWorkSpace11 workSpace = WorkSpace();
				// Start-up must set this feature value on the vault workspace and open it
				// read-write.
				Assert.Equal("AMRevit.ini/CDWFTransitionsToWC", workSpace.get_FeatureValue(amlinkFeature.amlinkFeatureReservedPositions));
				Assert.Equal(amlinkAccessMode.amlinkAccessReadWrite, workSpace.AccessMode);
				// With no model open, CreateLocal is the only available button.
				Assert.Equal(
					new[] { "Properties unavailable", "PropsToFile unavailable", "PropsFromFile unavailable", "ReferencedDocuments unavailable",
						"ShowWhereUsed unavailable", "PublishDWF unavailable", "CleanupBackup unavailable", "ProjectUpload unavailable", "CreateLocal available" },
					session.Run("buttons").Split('\n'));
				// Start-up subscribes 14 host events and shut-down must remove every one.
				Assert.Equal(14, SubscribedEvents(session.Host));

				Assert.Equal("shutdown ICRevitApplication.ICRevitExtApp: Succeeded", session.Run("quit"));
				Assert.Equal(0, SubscribedEvents(session.Host));
			}
		}

		[Fact]
		public void FamilyInspectorButtonOnlyWithItsRegistryOption()
		{
			using (AddInSession session = new AddInSession("", "FamilyInspector", 1))
			{
				Assert.Contains("FamilyInspector unavailable", session.Run("buttons"));
			}
		}

		/// <summary>
		/// The vault workspace that the add-in's handler holds.
		/// </summary>
		internal static IAMLinkWorkSpace11 WorkSpace()
		{
			// Reads the handler's private workspace wrapper, then the interface it exposes through
			// its RawType property.
			object wrapper = Field(typeof(ICRevitUtils.ICRevitHandler), Handler(), "m_ICWorkSpace");
			return (IAMLinkWorkSpace11)wrapper.GetType().GetProperty("RawType").GetValue(wrapper);
		}

		internal static object Handler()
		{
			// The handler is a static field, so the target passed is null.
			return Field(typeof(ICRevitUtils.ICRevitHandler).Assembly.GetType("ICRevitApplication.ICRevitExtApp"), null, "m_LinkHandler");
		}

		internal static object Field(System.Type type, object target, string name)
		{
			// Searches public and non-public, instance and static fields; an unknown name makes
			// GetField return null, and the GetValue call then throws.
			return type.GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static).GetValue(target);
		}

		private static int SubscribedEvents(Host host)
		{
			// Counts the non-null entries in the host's private handler dictionary, one per
			// subscribed event.
			IDictionary handlers = (IDictionary)Field(host.Application.GetType().Assembly.GetType("Autodesk.Revit.ApplicationServices.ControlledApplication"),
				host.UIControlledApplication.ControlledApplication, "m_handlers");
			return handlers.Values.Cast<object>().Count(h => h != null);
		}
	}
}
