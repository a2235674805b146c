// Stand-in: the host's DWG export options.
namespace Autodesk.Revit.DB
{
	/// <summary>Options of a DWG export (the stand-in has none to set).</summary>
	public class DWGExportOptions
	{
	}
}
