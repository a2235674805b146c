// Stand-in: vault interop workspace interface, version 20.
namespace BlueCieloECM.InnoCielo.Interop.AMLink
{
	/// <summary>Workspace start-up naming the access mode and the client.</summary>
	public interface IAMLinkWorkSpace20
	{
		void InitialiseEx2(amlinkAccessMode mode, amlinkClientID client);
	}
}
