// Stand-in: the host's arguments of the DocumentSaving event.
namespace Autodesk.Revit.DB.Events
{
	using System;

	/// <summary>Arguments of the DocumentSaving event.</summary>
	public class DocumentSavingEventArgs : EventArgs
	{
		internal DocumentSavingEventArgs(Document document)
		{
			Document = document;
		}

		public Document Document { get; }
	}
}
