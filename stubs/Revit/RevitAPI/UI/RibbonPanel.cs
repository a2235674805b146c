// Stand-in: the host's ribbon panel.
namespace Autodesk.Revit.UI
{
	using System.Collections.Generic;

	/// <summary>A named group of ribbon buttons.</summary>
	public class RibbonPanel
	{
		private readonly List<RibbonItem> m_items = new List<RibbonItem>();

		internal RibbonPanel(string name)
		{
			Name = name;
		}

		public string Name { get; }

		public RibbonItem AddItem(PushButtonData itemData)
		{
			PushButton button = new PushButton(itemData);
			m_items.Add(button);
			return button;
		}

		public IList<RibbonItem> GetItems()
		{
			return new List<RibbonItem>(m_items);
		}
	}
}
