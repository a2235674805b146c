/*
 * Names which common link dialog to show, with Undefined as the zero default.
 */
namespace ICRevitUtils
{
    using Autodesk.Revit.Attributes;
    using Autodesk.Revit.DB;
    using ICRevitForms;

	public enum LinkCommonDialogType
	{
		Undefined,
		AssemblyStructure,
		WhereUsed
	}
}
