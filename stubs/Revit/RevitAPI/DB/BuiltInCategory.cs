// Stand-in: the host's built-in categories.
namespace Autodesk.Revit.DB
{
	/// <summary>Built-in categories.</summary>
	public enum BuiltInCategory
	{
		INVALID = -1,
		OST_ProjectInformation,
		OST_Sheets,
		OST_Views,
		OST_TitleBlocks
	}
}
