// Stand-in: vault interop reference interface.
namespace BlueCieloECM.InnoCielo.Interop.AMLink
{
	/// <summary>A typed reference from a record to a target record.</summary>
	public interface IAMLinkReference
	{
		AMLinkRefType RefType { get; set; }
		AMLinkDocument Target { get; set; }
		string DisplayName { get; set; }
	}
}
