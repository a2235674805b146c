// Stand-in: vault interop document interface, version 10.
namespace BlueCieloECM.InnoCielo.Interop.AMLink
{
	/// <summary>Write state.</summary>
	public interface IAMLinkDocument10
	{
		bool IsWritable { get; }
	}
}
