// Stand-in: the host's project information element.
namespace Autodesk.Revit.DB
{
	/// <summary>The element holding a project's information parameters.</summary>
	public class ProjectInfo : Element
	{
		internal ProjectInfo(Document document) : base(document, "Project Information", new Category("Project Information"))
		{
		}
	}
}
