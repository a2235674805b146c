// Stand-in: vault interop document interface, version 12.
namespace BlueCieloECM.InnoCielo.Interop.AMLink
{
	/// <summary>Common dialogs.</summary>
	public interface IAMLinkDocument12
	{
		/// <summary>Cancel throws a COMException with E_ABORT.</summary>
		void RunCommonDialog(amlinkComDlgType type);
	}
}
