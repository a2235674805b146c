// Stand-in: vault interop document interface, version 9.
namespace BlueCieloECM.InnoCielo.Interop.AMLink
{
	/// <summary>Named record streams.</summary>
	public interface IAMLinkDocument9
	{
		/// <summary>A COM stream object; throws when missing and not created.</summary>
		object GetStreamByName(string name, bool create, bool openExisting);
	}
}
