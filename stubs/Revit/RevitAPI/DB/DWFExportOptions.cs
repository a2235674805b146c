// Stand-in: the host's DWF export options.
namespace Autodesk.Revit.DB
{
	/// <summary>Options of a DWF export (the stand-in has none to set).</summary>
	public class DWFExportOptions
	{
	}
}
