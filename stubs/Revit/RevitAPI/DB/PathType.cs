// Stand-in: the host's ways a link path is stored.
namespace Autodesk.Revit.DB
{
	/// <summary>Ways a link path is stored.</summary>
	public enum PathType
	{
		Absolute,
		Relative
	}
}
