/*
 * Lists four workset choices, each one more than the last, giving values 0 to 3.
 */
namespace ICRevitForms
{
	using System.Windows.Forms;
	using Autodesk.Revit.Attributes;
	using Autodesk.Revit.DB;
	using Autodesk.Revit.UI;
	using ICRevitUtils;

	public enum WorksetRange {
		All = 0,
		Editable = All + 1,
		LastViewed = Editable + 1,
		Specify = LastViewed + 1,
	}
}
