// Stand-in: the host application handed to add-ins at start-up.
namespace Autodesk.Revit.UI
{
	using System.Collections.Generic;
	using Autodesk.Revit.ApplicationServices;

	/// <summary>Start-up access to the host: events and the ribbon.</summary>
	public class UIControlledApplication
	{
		private readonly List<RibbonPanel> m_panels = new List<RibbonPanel>();

		internal UIControlledApplication(Application application)
		{
			ControlledApplication = application.Controlled;
		}

		public ControlledApplication ControlledApplication { get; }

		public RibbonPanel CreateRibbonPanel(string panelName)
		{
			RibbonPanel panel = new RibbonPanel(panelName);
			m_panels.Add(panel);
			return panel;
		}

		public List<RibbonPanel> GetRibbonPanels()
		{
			return new List<RibbonPanel>(m_panels);
		}
	}
}
