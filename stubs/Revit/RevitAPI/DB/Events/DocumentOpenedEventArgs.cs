// Stand-in: the host's arguments of the DocumentOpened event.
namespace Autodesk.Revit.DB.Events
{
	using System;

	/// <summary>Arguments of the DocumentOpened event.</summary>
	public class DocumentOpenedEventArgs : EventArgs
	{
		internal DocumentOpenedEventArgs(Document document)
		{
			Document = document;
		}

		public Document Document { get; }
	}
}
