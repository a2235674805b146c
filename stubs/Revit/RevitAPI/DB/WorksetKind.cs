// Stand-in: the host's kinds of workset.
namespace Autodesk.Revit.DB
{
	/// <summary>Kinds of workset.</summary>
	public enum WorksetKind
	{
		UserWorkset,
		FamilyWorkset,
		StandardWorkset,
		ViewWorkset,
		OtherWorkset
	}
}
