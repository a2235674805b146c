// Stand-in: the host's regeneration options for commands.
namespace Autodesk.Revit.Attributes
{
	/// <summary>When the model is regenerated.</summary>
	public enum RegenerationOption
	{
		Manual
	}
}
