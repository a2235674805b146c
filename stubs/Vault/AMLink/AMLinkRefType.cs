// Stand-in: vault interop reference type.
namespace BlueCieloECM.InnoCielo.Interop.AMLink
{
	/// <summary>A named reference type of the vault.</summary>
	public class AMLinkRefType
	{
		internal AMLinkRefType(string name)
		{
			Name = name;
		}

		public string Name { get; }
	}
}
