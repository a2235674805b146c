// Stand-in: the host's set of elements, handed to commands and availability checks.
namespace Autodesk.Revit.DB
{
	/// <summary>A set of elements; the add-in only passes it on.</summary>
	public class ElementSet
	{
	}
}
