// Stand-in: the host's arguments of the FileExporting event.
namespace Autodesk.Revit.DB.Events
{
	/// <summary>Arguments of the FileExporting event; Path is the export folder and name.</summary>
	public class FileExportingEventArgs : PreEventArgs
	{
		internal FileExportingEventArgs(string path, Document document)
		{
			Path = path;
			Document = document;
		}

		public string Path { get; }

		public Document Document { get; }
	}
}
