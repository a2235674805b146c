// Stand-in: the host's arguments of the DocumentSaved event.
namespace Autodesk.Revit.DB.Events
{
	using System;

	/// <summary>Arguments of the DocumentSaved event.</summary>
	public class DocumentSavedEventArgs : EventArgs
	{
		internal DocumentSavedEventArgs(Document document)
		{
			Document = document;
		}

		public Document Document { get; }
	}
}
