// Stand-in: vault interop enum, column value types.
namespace BlueCieloECM.InnoCielo.Interop.BCPropStorage
{
	/// <summary>Column value types.</summary>
	public enum bcpsPropertyType
	{
		bcpsPropUnknown
	}
}
