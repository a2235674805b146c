// Stand-in: the host's data handed to a command.
namespace Autodesk.Revit.UI
{
	/// <summary>What a command gets from the host.</summary>
	public class ExternalCommandData
	{
		internal ExternalCommandData(UIApplication application)
		{
			Application = application;
		}

		public UIApplication Application { get; }
	}
}
