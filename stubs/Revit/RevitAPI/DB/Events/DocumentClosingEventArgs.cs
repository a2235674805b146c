// Stand-in: the host's arguments of the DocumentClosing event.
namespace Autodesk.Revit.DB.Events
{
	using System;

	/// <summary>Arguments of the DocumentClosing event.</summary>
	public class DocumentClosingEventArgs : EventArgs
	{
		internal DocumentClosingEventArgs(Document document)
		{
			Document = document;
		}

		public Document Document { get; }
	}
}
