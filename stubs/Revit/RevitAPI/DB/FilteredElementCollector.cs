// Stand-in: the host's element collector.
namespace Autodesk.Revit.DB
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Linq;

	/// <summary>Finds the elements of a document that pass every filter added.</summary>
	public class FilteredElementCollector : IEnumerable<Element>
	{
		private readonly Document m_document;
		private readonly List<Func<Element, bool>> m_filters = new List<Func<Element, bool>>();

		public FilteredElementCollector(Document document)
		{
			m_document = document;
		}

		public FilteredElementCollector OfClass(Type type)
		{
			m_filters.Add(e => type.IsInstanceOfType(e));
			return this;
		}

		public FilteredElementCollector OfCategory(BuiltInCategory category)
		{
			m_filters.Add(e => e.Category != null && e.Category.BuiltIn == category);
			return this;
		}

		public IList<Element> ToElements()
		{
			return m_document.Elements.Where(e => m_filters.All(f => f(e))).ToList();
		}

		/// <summary>An enumerator over the found elements; it supports Reset.</summary>
		public IEnumerator<Element> GetEnumerator()
		{
			return ToElements().GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
