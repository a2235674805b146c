// Stand-in: vault interop document collection.
namespace BlueCieloECM.InnoCielo.Interop.AMLink
{
	using System.Collections.Generic;

	/// <summary>A list of records, as returned by a bulk import.</summary>
	public class AMLinkDocumentCollection
	{
		internal readonly List<AMLinkDocument> m_items = new List<AMLinkDocument>();

		public int Count => m_items.Count;

		public object this[int index] => m_items[index];
	}
}
