// Stand-in: the host's external file reference (a link of a model).
namespace Autodesk.Revit.DB
{
	using System.IO;

	/// <summary>A linked file: its kind, stored path, path type and loaded state.</summary>
	public class ExternalFileReference
	{
		private readonly string m_modelFolder;

		internal ExternalFileReference(ElementId id, int index, ExternalFileReferenceType type, string path, PathType pathType, bool loaded, string modelFolder)
		{
			Id = id;
			Index = index;
			ExternalFileReferenceType = type;
			StoredPath = path;
			PathType = pathType;
			IsLoaded = loaded;
			m_modelFolder = modelFolder;
		}

		public ExternalFileReferenceType ExternalFileReferenceType { get; }

		public PathType PathType { get; }

		internal ElementId Id { get; }

		/// <summary>Position of the link among the model file's links.</summary>
		internal int Index { get; }

		internal string StoredPath { get; }

		internal bool IsLoaded { get; }

		/// <summary>The link's full path; relative paths are resolved against the model's folder.</summary>
		public ModelPath GetAbsolutePath()
		{
			string path = StoredPath;
			if (PathType == PathType.Relative || !Path.IsPathRooted(path))
			{
				path = Path.GetFullPath(Path.Combine(m_modelFolder, path.Replace('\\', Path.DirectorySeparatorChar)));
			}
			return new ModelPath(path);
		}

		public LinkedFileStatus GetLinkedFileStatus()
		{
			return IsLoaded ? LinkedFileStatus.Loaded : LinkedFileStatus.Unloaded;
		}

		public static bool IsValidExternalFileReference(ExternalFileReference extRef)
		{
			return extRef != null && !string.IsNullOrEmpty(extRef.StoredPath);
		}
	}
}
