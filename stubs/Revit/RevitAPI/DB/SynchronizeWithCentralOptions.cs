// Stand-in: the host's options for synchronizing with central.
namespace Autodesk.Revit.DB
{
	/// <summary>Whether the local file is saved as part of a sync.</summary>
	public class SynchronizeWithCentralOptions
	{
		public bool SaveLocalBefore { get; set; }

		public bool SaveLocalAfter { get; set; }

		public bool SaveLocalFile { get; set; }
	}
}
