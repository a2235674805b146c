// Stand-in: the host's arguments of the DocumentSynchronizedWithCentral event.
namespace Autodesk.Revit.DB.Events
{
	using System;

	/// <summary>Arguments of the DocumentSynchronizedWithCentral event.</summary>
	public class DocumentSynchronizedWithCentralEventArgs : EventArgs
	{
		internal DocumentSynchronizedWithCentralEventArgs(Document document)
		{
			Document = document;
		}

		public Document Document { get; }
	}
}
