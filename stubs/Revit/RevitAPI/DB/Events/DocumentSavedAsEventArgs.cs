// Stand-in: the host's arguments of the DocumentSavedAs event.
namespace Autodesk.Revit.DB.Events
{
	using System;

	/// <summary>Arguments of the DocumentSavedAs event.</summary>
	public class DocumentSavedAsEventArgs : EventArgs
	{
		internal DocumentSavedAsEventArgs(Document document)
		{
			Document = document;
		}

		public Document Document { get; }
	}
}
