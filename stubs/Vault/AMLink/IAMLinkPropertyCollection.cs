// Stand-in: vault interop property collection interface.
namespace BlueCieloECM.InnoCielo.Interop.AMLink
{
	/// <summary>An indexed list of property objects.</summary>
	public interface IAMLinkPropertyCollection
	{
		int Count { get; }
		object this[int index] { get; }
	}
}
