// Stand-in: vault interop document interface, version 20.
namespace BlueCieloECM.InnoCielo.Interop.AMLink
{
	/// <summary>Property update with a refresh flag.</summary>
	public interface IAMLinkDocument20
	{
		void UpdatePropertiesEx(IAMLinkObjectCollection props, amlinkUpdateDir dir, bool refresh);
	}
}
