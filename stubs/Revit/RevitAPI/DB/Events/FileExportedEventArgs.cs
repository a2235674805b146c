// Stand-in: the host's arguments of the FileExported event.
namespace Autodesk.Revit.DB.Events
{
	using System;

	/// <summary>Arguments of the FileExported event; Path is the export folder and name.</summary>
	public class FileExportedEventArgs : EventArgs
	{
		internal FileExportedEventArgs(string path, ImportExportFileFormat format, Document document)
		{
			Path = path;
			Format = format;
			Document = document;
		}

		public string Path { get; }

		public ImportExportFileFormat Format { get; }

		public Document Document { get; }
	}
}
