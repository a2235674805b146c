// Stand-in: vault interop marker interface for objects made by the workspace.
namespace BlueCieloECM.InnoCielo.Interop.AMLink
{
	/// <summary>Any object made by CreateAMLinkObject.</summary>
	public interface AMLinkObject
	{
	}
}
