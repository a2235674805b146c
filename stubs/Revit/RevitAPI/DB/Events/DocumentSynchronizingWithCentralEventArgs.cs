// Stand-in: the host's arguments of the DocumentSynchronizingWithCentral event.
namespace Autodesk.Revit.DB.Events
{
	/// <summary>Arguments of the DocumentSynchronizingWithCentral event; cancelling stops the sync.</summary>
	public class DocumentSynchronizingWithCentralEventArgs : PreEventArgs
	{
		internal DocumentSynchronizingWithCentralEventArgs(Document document, SynchronizeWithCentralOptions options)
		{
			Document = document;
			Options = options;
		}

		public Document Document { get; }

		public SynchronizeWithCentralOptions Options { get; }
	}
}
