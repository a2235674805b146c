// Stand-in: vault interop enum, workspace feature switches.
namespace BlueCieloECM.InnoCielo.Interop.AMLink
{
	/// <summary>Workspace feature switches.</summary>
	public enum amlinkFeature
	{
		amlinkFeatureReservedPositions,
		amlinkFeatureCacheAccessErrorHideAlways,
		amlinkFeatureCacheAccessErrorHide,
		amlinkFeatureWriteAccessErrorHide,
		amlinkFeatureUnderchangeWorkflow,
		amlinkFeatureUnderchangeSyncCentral
	}
}
