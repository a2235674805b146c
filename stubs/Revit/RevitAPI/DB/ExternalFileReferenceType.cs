// Stand-in: the host's kinds of external file reference.
namespace Autodesk.Revit.DB
{
	/// <summary>Kinds of external file reference.</summary>
	public enum ExternalFileReferenceType
	{
		RevitLink,
		CADLink,
		DWFMarkup,
		KeynoteTable,
		Decal
	}
}
