// Stand-in: the host's set of open documents.
namespace Autodesk.Revit.DB
{
	using System.Collections;
	using System.Collections.Generic;

	/// <summary>A snapshot of the open documents.</summary>
	public class DocumentSet : IEnumerable
	{
		private readonly List<Document> m_documents;

		internal DocumentSet(IEnumerable<Document> documents)
		{
			m_documents = new List<Document>(documents);
		}

		public int Size
		{
			get { return m_documents.Count; }
		}

		public IEnumerator GetEnumerator()
		{
			return m_documents.GetEnumerator();
		}
	}
}
