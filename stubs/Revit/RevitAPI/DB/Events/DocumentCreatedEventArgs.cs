// Stand-in: the host's arguments of the DocumentCreated event.
namespace Autodesk.Revit.DB.Events
{
	using System;

	/// <summary>Arguments of the DocumentCreated event.</summary>
	public class DocumentCreatedEventArgs : EventArgs
	{
		internal DocumentCreatedEventArgs(Document document)
		{
			Document = document;
		}

		public Document Document { get; }
	}
}
