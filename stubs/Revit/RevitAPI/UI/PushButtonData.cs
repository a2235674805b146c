// Stand-in: the host's description of a push button to create.
namespace Autodesk.Revit.UI
{
	/// <summary>Name, text and command class of a button to add.</summary>
	public class PushButtonData
	{
		public PushButtonData(string name, string text, string assemblyName, string className)
		{
			Name = name;
			Text = text;
			AssemblyName = assemblyName;
			ClassName = className;
		}

		public string Name { get; }

		public string Text { get; set; }

		public string AssemblyName { get; }

		public string ClassName { get; }

		public string AvailabilityClassName { get; set; }

		public string ToolTip { get; set; }
	}
}
