// Stand-in: the host's result codes for add-in calls.
namespace Autodesk.Revit.UI
{
	/// <summary>Outcome of an add-in call.</summary>
	public enum Result
	{
		Failed = -1,
		Succeeded = 0,
		Cancelled = 1
	}
}
