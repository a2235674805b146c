namespace ICRevitApplication
{
	using System.Reflection;
	using System.Runtime.CompilerServices;

	using Autodesk.Revit.UI;

	using ICRevitUtils;

	partial class ICRevitExtApp
	{
		/// <summary>
		/// Builds the add-in's ribbon panel: a push button per command, each with its availability
		/// class. The family inspector's button is added only when its registry option is set.
		/// </summary>
		private void CreateMenu(UIControlledApplication application)
		{
			RibbonPanel panel = application.CreateRibbonPanel(ICRevitResources.STR_Menu_PanelName);

			AddButton(panel, "Properties", ICRevitResources.STR_Menu_Properties, "ICRevitProperties", "BCMDocumentCmdAvailability");
			AddButton(panel, "PropsToFile", ICRevitResources.STR_Menu_PropsToFile, "ICRevitPropsToFile", "BCMDocumentCmdAvailability");
			AddButton(panel, "PropsFromFile", ICRevitResources.STR_Menu_PropsFromFile, "ICRevitPropsFromFile", "BCMDocumentCmdAvailability");
			AddButton(panel, "ReferencedDocuments", ICRevitResources.STR_Menu_ReferencedDocuments, "ICRevitReferencedDocuments", "BCMDocumentCmdAvailability");
			AddButton(panel, "ShowWhereUsed", ICRevitResources.STR_Menu_ShowWhereUsed, "ICRevitShowWhereUsed", "BCMDocumentCmdAvailability");
			AddButton(panel, "PublishDWF", ICRevitResources.STR_Menu_PublishDWF, "ICRevitPublishDWF", "PublishAsDWFCmdAvailability");
			m_btnCleanupBackup = AddButton(panel, "CleanupBackup", ICRevitResources.STR_Menu_CleanupBackup, "ICRevitCleanupBackup", "CleanUpBackUpCmdAvailability");
			AddButton(panel, "ProjectUpload", ICRevitResources.STR_Menu_ProjectUpload, "ICRevitProjectUpload", "ProjectUploadCmdAvailability");
			if (m_LinkHandler.FamilyInspector)
			{
				AddButton(panel, "FamilyInspector", ICRevitResources.STR_Menu_FamilyInspector, "ICRevitFamilyInspector", "FamilyInspectorCmdAvailability");
			}
			AddButton(panel, "CreateLocal", ICRevitResources.STR_Menu_CreateLocal, "ICRevitCreateLocal", "CreateLocalCmdAvailability");
		}

		private PushButton AddButton(RibbonPanel panel, string name, string text, string commandClass, string availabilityClass)
		{
			PushButtonData buttonData = new PushButtonData(name, text, Assembly.GetExecutingAssembly().Location, "ICRevitCommands." + commandClass);
			buttonData.AvailabilityClassName = "ICRevitApplication." + availabilityClass;
			PushButton button = panel.AddItem(buttonData) as PushButton;
			try
			{
				SetButtonImage(button, name + ".png");
			}
			catch
			{
				// Without WPF the button keeps its text alone.
			}
			return button;
		}

		/// <summary>
		/// Kept apart and never inlined, so that a runtime without WPF fails only when it is called.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void SetButtonImage(PushButton button, string sImageName)
		{
			button.LargeImage = GetImageFromResources(sImageName);
		}
	}
}
