// Stand-in: vault interop enum, vault common dialogs.
namespace BlueCieloECM.InnoCielo.Interop.AMLink
{
	/// <summary>Vault common dialogs.</summary>
	public enum amlinkComDlgType
	{
		amlinkDlgTypeDmsStructure,
		amlinkDlgTypeDmsWhereUsed
	}
}
