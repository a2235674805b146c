// Stand-in: the host's set of categories, handed to commands and availability checks.
namespace Autodesk.Revit.DB
{
	/// <summary>A set of categories; the add-in only passes it on.</summary>
	public class CategorySet
	{
	}
}
