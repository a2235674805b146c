// Stand-in: vault interop enum, vault access modes.
namespace BlueCieloECM.InnoCielo.Interop.AMLink
{
	/// <summary>Vault access modes.</summary>
	public enum amlinkAccessMode
	{
		amlinkAccessDefault,
		amlinkAccessReadOnly,
		amlinkAccessReadWrite,
		amlinkAccessReadWriteSpecial
	}
}
