// Stand-in: the host's options for opening a model.
namespace Autodesk.Revit.DB
{
	/// <summary>Which worksets to open.</summary>
	public class OpenOptions
	{
		internal WorksetConfiguration WorksetConfiguration { get; private set; }

		public void SetOpenWorksetsConfiguration(WorksetConfiguration config)
		{
			WorksetConfiguration = config;
		}
	}
}
