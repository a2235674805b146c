// Stand-in: the host's export file formats.
namespace Autodesk.Revit.DB
{
	/// <summary>Export file formats.</summary>
	public enum ImportExportFileFormat
	{
		DWG,
		DWF
	}
}
