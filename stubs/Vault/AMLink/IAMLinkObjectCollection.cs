// Stand-in: vault interop object collection interface.
namespace BlueCieloECM.InnoCielo.Interop.AMLink
{
	/// <summary>An indexed list of vault objects.</summary>
	public interface IAMLinkObjectCollection
	{
		int Count { get; }
		object this[int index] { get; }
		void Remove(int index);
	}
}
