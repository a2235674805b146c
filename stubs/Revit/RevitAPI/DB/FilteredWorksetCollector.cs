// Stand-in: the host's workset collector.
namespace Autodesk.Revit.DB
{
	using System.Collections.Generic;
	using System.Linq;

	/// <summary>Finds the worksets of a document, optionally of one kind.</summary>
	public class FilteredWorksetCollector
	{
		private readonly Document m_document;
		private WorksetKind? m_kind;

		public FilteredWorksetCollector(Document document)
		{
			m_document = document;
		}

		public FilteredWorksetCollector OfKind(WorksetKind kind)
		{
			m_kind = kind;
			return this;
		}

		public IList<Workset> ToWorksets()
		{
			return m_document.Worksets.Where(w => m_kind == null || w.Kind == m_kind).ToList();
		}

		public FilteredWorksetIterator GetWorksetIterator()
		{
			return new FilteredWorksetIterator(ToWorksets());
		}
	}
}
