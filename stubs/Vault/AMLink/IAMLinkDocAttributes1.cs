// Stand-in: vault interop document attribute interface.
namespace BlueCieloECM.InnoCielo.Interop.AMLink
{
	/// <summary>Single document attributes by kind.</summary>
	public interface IAMLinkDocAttributes1
	{
		/// <summary>For amlinkDocAttrCoreServicesOther: the record's multi-sheet flag.</summary>
		object get_DocumentAttribute(amlinkDocAttributesType type);
	}
}
