// Stand-in: the host's workset iterator.
namespace Autodesk.Revit.DB
{
	using System.Collections.Generic;

	/// <summary>Steps through the worksets a collector found.</summary>
	public class FilteredWorksetIterator
	{
		private readonly IList<Workset> m_worksets;
		private int m_index = -1;

		internal FilteredWorksetIterator(IList<Workset> worksets)
		{
			m_worksets = worksets;
		}

		public bool MoveNext()
		{
			if (m_index < m_worksets.Count)
			{
				m_index++;
			}
			return m_index < m_worksets.Count;
		}

		public Workset GetCurrent()
		{
			return m_worksets[m_index];
		}

		public void Reset()
		{
			m_index = -1;
		}
	}
}
