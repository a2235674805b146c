// Stand-in: vault interop document interface, version 8.
namespace BlueCieloECM.InnoCielo.Interop.AMLink
{
	/// <summary>Content cache.</summary>
	public interface IAMLinkDocument8
	{
		/// <summary>Inflated uploads the file as a new content version; read-only refreshes.</summary>
		void SyncCache(amlinkCacheStatusType state, bool silent);
	}
}
