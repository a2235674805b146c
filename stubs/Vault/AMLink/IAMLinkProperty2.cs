// Stand-in: vault interop property interface.
namespace BlueCieloECM.InnoCielo.Interop.AMLink
{
	/// <summary>One mapped property: add-in name, vault name, direction and value.</summary>
	public interface IAMLinkProperty2
	{
		string AppName { get; }
		string AMName { get; set; }
		amlinkUpdateDir AllowedUpdateDir { get; set; }
		bool IsValid { get; }
		bool IsNull { get; }
		object Value { get; set; }
	}
}
