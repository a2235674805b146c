// Stand-in: the host's arguments of the DocumentOpening event.
namespace Autodesk.Revit.DB.Events
{
	/// <summary>Arguments of the DocumentOpening event; cancelling stops the open.</summary>
	public class DocumentOpeningEventArgs : PreEventArgs
	{
		internal DocumentOpeningEventArgs(string pathName)
		{
			PathName = pathName;
		}

		public string PathName { get; }
	}
}
