// Stand-in: vault interop reference.
namespace BlueCieloECM.InnoCielo.Interop.AMLink
{
	/// <summary>A typed reference to a target record.</summary>
	public class AMLinkReference : AMLinkObject, IAMLinkReference
	{
		public AMLinkRefType RefType { get; set; }
		public AMLinkDocument Target { get; set; }
		public string DisplayName { get; set; }
	}
}
