// Stand-in: vault interop enum, cache states for SyncCache.
namespace BlueCieloECM.InnoCielo.Interop.AMLink
{
	/// <summary>Cache states for SyncCache.</summary>
	public enum amlinkCacheStatusType
	{
		amlinkCacheStateReadOnly,
		amlinkCacheStateInflated
	}
}
