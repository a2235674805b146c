// Stand-in: the host's set of views.
namespace Autodesk.Revit.DB
{
	using System.Collections;
	using System.Collections.Generic;

	/// <summary>A set of views.</summary>
	public class ViewSet : IEnumerable
	{
		private readonly List<View> m_items = new List<View>();

		public bool Insert(View item)
		{
			if (m_items.Contains(item))
			{
				return false;
			}
			m_items.Add(item);
			return true;
		}

		public IEnumerator GetEnumerator()
		{
			return m_items.GetEnumerator();
		}
	}
}
