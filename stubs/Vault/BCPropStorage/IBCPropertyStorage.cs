// Stand-in: vault interop property storage interface.
namespace BlueCieloECM.InnoCielo.Interop.BCPropStorage
{
	/// <summary>Makes table objects and stores a table in a record stream.</summary>
	public interface IBCPropertyStorage
	{
		object CreateBCPSObject(bcpsObjectType type);
		void WriteProperties(object stream, CBCPSTable table, int flags);
		/// <summary>The table stored in the stream, null when empty.</summary>
		CBCPSTable ReadProperties(object stream);
	}
}
