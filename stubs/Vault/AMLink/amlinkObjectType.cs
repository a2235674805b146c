// Stand-in: vault interop enum, object kinds made by CreateAMLinkObject.
namespace BlueCieloECM.InnoCielo.Interop.AMLink
{
	/// <summary>Object kinds made by CreateAMLinkObject.</summary>
	public enum amlinkObjectType
	{
		amlinkObjectProperty,
		amlinkObjectPropertyCollection,
		amlinkObjectReference,
		amlinkObjectReferenceColl,
		amlinkObjectRefTypeColl
	}
}
