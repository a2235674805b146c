// Stand-in: the host's states of a linked file.
namespace Autodesk.Revit.DB
{
	/// <summary>States of a linked file.</summary>
	public enum LinkedFileStatus
	{
		Loaded,
		Unloaded
	}
}
