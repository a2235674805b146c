// Stand-in: vault interop enum, property update directions.
namespace BlueCieloECM.InnoCielo.Interop.AMLink
{
	/// <summary>Property update directions.</summary>
	public enum amlinkUpdateDir
	{
		amlinkUpdateNone,
		amlinkUpdateToProperties,
		amlinkUpdateFromProperties,
		amlinkUpdateBoth
	}
}
