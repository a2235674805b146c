// Stand-in: vault interop document interface, version 18.
namespace BlueCieloECM.InnoCielo.Interop.AMLink
{
	/// <summary>Multi-sheet table listener; the folder vault's records have none.</summary>
	public interface IAMLinkDocument18
	{
		void OnBeforeWriteMTBProperties(BCPropStorage.CBCPSTable table);
		void OnAfterReadMTBProperties(BCPropStorage.CBCPSTable table);
	}
}
