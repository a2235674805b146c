// Stand-in: the host's arguments of the DocumentCreating event.
namespace Autodesk.Revit.DB.Events
{
	using System;

	/// <summary>Arguments of the DocumentCreating event; the stand-in creates no documents, so never raises it.</summary>
	public class DocumentCreatingEventArgs : EventArgs
	{
	}
}
