// Stand-in: vault interop enum, how a record keeps its file.
namespace BlueCieloECM.InnoCielo.Interop.AMLink
{
	/// <summary>How a record keeps its file.</summary>
	public enum amlinkFileMode
	{
		amlinkFileVersioned,
		amlinkFileAsIs
	}
}
