// Stand-in: the host's choice of worksets to open.
namespace Autodesk.Revit.DB
{
	using System.Collections.Generic;

	/// <summary>Worksets to open or close; those not named are opened.</summary>
	public class WorksetConfiguration
	{
		private readonly Dictionary<WorksetId, bool> m_open = new Dictionary<WorksetId, bool>();

		public void Open(IList<WorksetId> worksetIds)
		{
			foreach (WorksetId id in worksetIds)
			{
				m_open[id] = true;
			}
		}

		public void Close(IList<WorksetId> worksetIds)
		{
			foreach (WorksetId id in worksetIds)
			{
				m_open[id] = false;
			}
		}

		internal void Apply(Document doc)
		{
			foreach (Workset workset in doc.Worksets)
			{
				bool open;
				workset.IsOpen = !m_open.TryGetValue(workset.Id, out open) || open;
			}
		}
	}
}
