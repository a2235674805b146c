// Stand-in: the host's arguments of the DocumentCreated event.
namespace Autodesk.Revit.DB.Events
{
	using System;

	/// <summary>Arguments of the DocumentCreated event; the stand-in creates no documents, so never raises it.</summary>
	public class DocumentCreatedEventArgs : EventArgs
	{
	}
}
