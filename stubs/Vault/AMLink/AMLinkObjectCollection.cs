// Stand-in: vault interop object collection, also used as a property map.
namespace BlueCieloECM.InnoCielo.Interop.AMLink
{
	using System.Collections.Generic;

	/// <summary>An indexed list of vault objects, such as the properties of a property map.</summary>
	public class AMLinkObjectCollection : AMLinkObject, IAMLinkObjectCollection, IAMLinkPropertyCollection
	{
		private readonly List<AMLinkObject> m_items = new List<AMLinkObject>();

		public int Count => m_items.Count;

		public object this[int index] => m_items[index];

		public void Add(AMLinkObject item)
		{
			m_items.Add(item);
		}

		public void Remove(int index)
		{
			m_items.RemoveAt(index);
		}
	}
}
