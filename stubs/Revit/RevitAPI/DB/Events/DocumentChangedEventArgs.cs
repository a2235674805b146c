// Stand-in: the host's arguments of the DocumentChanged event.
namespace Autodesk.Revit.DB.Events
{
	using System;

	/// <summary>Arguments of the DocumentChanged event, raised when a transaction commits.</summary>
	public class DocumentChangedEventArgs : EventArgs
	{
		private readonly Document m_document;

		internal DocumentChangedEventArgs(Document document)
		{
			m_document = document;
		}

		public Document GetDocument()
		{
			return m_document;
		}
	}
}
