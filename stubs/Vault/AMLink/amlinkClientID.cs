// Stand-in: vault interop enum, client applications known to the vault.
namespace BlueCieloECM.InnoCielo.Interop.AMLink
{
	/// <summary>Client applications known to the vault.</summary>
	public enum amlinkClientID
	{
		amlinkClientRevit
	}
}
