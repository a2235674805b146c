// Stand-in: vault interop document interface, version 11.
namespace BlueCieloECM.InnoCielo.Interop.AMLink
{
	/// <summary>Workflow.</summary>
	public interface IAMLinkDocument11
	{
		void RevokeWorkflow();
	}
}
