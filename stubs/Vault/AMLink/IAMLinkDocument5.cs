// Stand-in: vault interop document interface, version 5.
namespace BlueCieloECM.InnoCielo.Interop.AMLink
{
	/// <summary>Edit rights.</summary>
	public interface IAMLinkDocument5
	{
		bool get_CanEdit(bool checkOut);
	}
}
