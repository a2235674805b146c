// Stand-in: the host's arguments of the DocumentCreating event.
namespace Autodesk.Revit.DB.Events
{
	/// <summary>Arguments of the DocumentCreating event (the stand-in creates no documents).</summary>
	public class DocumentCreatingEventArgs : PreEventArgs
	{
		internal DocumentCreatingEventArgs()
		{
		}
	}
}
