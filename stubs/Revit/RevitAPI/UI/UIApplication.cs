// Stand-in: the host's user interface application.
namespace Autodesk.Revit.UI
{
	using System.Collections.Generic;
	using Autodesk.Revit.ApplicationServices;
	using Autodesk.Revit.DB;

	/// <summary>The host session as seen by commands and event handlers.</summary>
	public class UIApplication
	{
		public UIApplication(Application application)
		{
			Application = application;
		}

		public Application Application { get; }

		/// <summary>The last opened document still open in the user interface, or null.</summary>
		public UIDocument ActiveUIDocument
		{
			get
			{
				Document doc = Application?.ActiveDocument;
				return doc == null ? null : new UIDocument(doc);
			}
		}

		/// <summary>The add-in applications the host has loaded.</summary>
		public IEnumerable<IExternalApplication> LoadedApplications
		{
			get { return Application.LoadedApplications.ToArray(); }
		}

		/// <summary>Opens a model in the user interface with the chosen worksets and makes it active.</summary>
		public UIDocument OpenAndActivateDocument(ModelPath modelPath, OpenOptions openOptions, bool detachAndPrompt)
		{
			string path = ModelPathUtils.ConvertModelPathToUserVisiblePath(modelPath);
			return new UIDocument(Application.Open(path, true, openOptions?.WorksetConfiguration));
		}
	}
}
