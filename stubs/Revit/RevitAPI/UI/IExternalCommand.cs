// Stand-in: the host's interface for add-in commands.
namespace Autodesk.Revit.UI
{
	using Autodesk.Revit.DB;

	/// <summary>A command run from a ribbon button.</summary>
	public interface IExternalCommand
	{
		Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements);
	}
}
