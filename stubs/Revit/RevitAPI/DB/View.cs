// Stand-in: the host's view element.
namespace Autodesk.Revit.DB
{
	/// <summary>A view of a model.</summary>
	public class View : Element
	{
		internal View(Document document, string name, Category category) : base(document, name, category)
		{
		}
	}
}
