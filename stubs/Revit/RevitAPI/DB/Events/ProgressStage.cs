// Stand-in: the host's progress stages.
namespace Autodesk.Revit.DB.Events
{
	/// <summary>Stage of a progress run.</summary>
	public enum ProgressStage
	{
		Started,
		PositionChanged,
		Finished
	}
}
