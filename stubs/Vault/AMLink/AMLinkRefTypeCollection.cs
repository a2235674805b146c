// Stand-in: vault interop reference type collection.
namespace BlueCieloECM.InnoCielo.Interop.AMLink
{
	using System;
	using System.Collections.Generic;

	/// <summary>A set of reference types that limits reference reads and writes.</summary>
	public class AMLinkRefTypeCollection : AMLinkObject
	{
		private readonly List<AMLinkRefType> m_items = new List<AMLinkRefType>();

		public int Count => m_items.Count;

		public AMLinkRefType this[int index] => m_items[index];

		public void Add(AMLinkRefType refType)
		{
			m_items.Add(refType);
		}

		internal bool Contains(string name)
		{
			return m_items.Exists(t => string.Equals(t.Name, name, StringComparison.OrdinalIgnoreCase));
		}
	}
}
