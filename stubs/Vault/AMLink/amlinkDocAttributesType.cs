// Stand-in: vault interop enum, document attribute groups.
namespace BlueCieloECM.InnoCielo.Interop.AMLink
{
	/// <summary>Document attribute groups.</summary>
	public enum amlinkDocAttributesType
	{
		amlinkDocAttrInterface,
		amlinkDocAttrInterfaceService,
		amlinkDocAttrCoreServicesOther
	}
}
