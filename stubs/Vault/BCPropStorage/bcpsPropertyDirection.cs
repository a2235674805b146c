// Stand-in: vault interop enum, column sync direction in a property table.
namespace BlueCieloECM.InnoCielo.Interop.BCPropStorage
{
	/// <summary>Column sync direction in a property table.</summary>
	public enum bcpsPropertyDirection
	{
		bcpsPropDirectionNone,
		bcpsPropDirectionFromDB,
		bcpsPropDirectionToDB,
		bcpsPropDirGetFromECM
	}
}
