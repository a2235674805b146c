// Stand-in: the host's interface for command availability checks.
namespace Autodesk.Revit.UI
{
	using Autodesk.Revit.DB;

	/// <summary>Decides whether a ribbon button can be used now.</summary>
	public interface IExternalCommandAvailability
	{
		bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories);
	}
}
