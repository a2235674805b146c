// Stand-in: the host's ribbon item.
namespace Autodesk.Revit.UI
{
	/// <summary>An item on a ribbon panel.</summary>
	public class RibbonItem
	{
		internal RibbonItem(string name, string text)
		{
			Name = name;
			ItemText = text;
		}

		public string Name { get; }

		public string ItemText { get; set; }

		public bool Enabled { get; set; } = true;

		public string ToolTip { get; set; }
	}
}
