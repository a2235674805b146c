// Stand-in: the host's interface for add-in applications.
namespace Autodesk.Revit.UI
{
	/// <summary>An add-in started and stopped with the host.</summary>
	public interface IExternalApplication
	{
		Result OnStartup(UIControlledApplication application);

		Result OnShutdown(UIControlledApplication application);
	}
}
