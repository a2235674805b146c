/*
 * Delegates for reporting progress and taking an object's name, plus how a vault key value is
 * typed.
 */
namespace ICRevitUtils
{
    using Autodesk.Revit.Attributes;
    using Autodesk.Revit.DB;
    using ICRevitForms;

	public delegate void RunProgress(int runValue);

	public delegate string ObjectNameTaker(object nameHolder);

	public enum VaultKeyValueAsType
	{
		asObject = 0,
		asInt32,
		asString
	}
}
