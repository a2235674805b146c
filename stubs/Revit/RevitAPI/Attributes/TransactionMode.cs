// Stand-in: the host's transaction modes for commands.
namespace Autodesk.Revit.Attributes
{
	/// <summary>How a command handles transactions.</summary>
	public enum TransactionMode
	{
		Automatic,
		Manual,
		ReadOnly
	}
}
