// Stand-in: the host's access to the links of an open document.
namespace Autodesk.Revit.DB
{
	using System;
	using System.Collections.Generic;
	using System.Linq;

	/// <summary>Lists and fetches the external file references of a document.</summary>
	public static class ExternalFileUtils
	{
		public static ICollection<ElementId> GetAllExternalFileReferences(Document document)
		{
			return document.Links.Select(l => l.Id).ToList();
		}

		public static ExternalFileReference GetExternalFileReference(Document document, ElementId id)
		{
			ExternalFileReference extRef = document.Links.FirstOrDefault(l => l.Id.Equals(id));
			if (extRef == null)
			{
				throw new ArgumentException("The element is not an external file reference.", nameof(id));
			}
			return extRef;
		}
	}
}
