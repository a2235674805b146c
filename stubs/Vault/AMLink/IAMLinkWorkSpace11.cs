// Stand-in: vault interop workspace interface, version 11.
namespace BlueCieloECM.InnoCielo.Interop.AMLink
{
	/// <summary>The workspace: record lookup, import, settings and object factory.</summary>
	public interface IAMLinkWorkSpace11
	{
		/// <summary>0 shows no vault UI, any other value is the owner window.</summary>
		int EnableUI { get; set; }
		amlinkAccessMode AccessMode { get; }
		void Initialise();
		void set_FeatureValue(amlinkFeature feature, object value);
		object get_FeatureValue(amlinkFeature feature);
		AMLinkObject CreateAMLinkObject(amlinkObjectType type);
		/// <summary>The record of a path, null when the vault holds none.</summary>
		AMLinkDocument GetAMLinkDocFromPath(string path);
		/// <summary>Imports a path inside the workspace folder; null outside it.</summary>
		AMLinkDocument CreateAMLinkDocFromPathEx(string path, string docType, bool withUI);
		AMLinkDocument CreateAMLinkDocFromPathEx2(string path, string vaultPath, string docType, bool withUI);
		amlinkFileMode get_FileMode(AMLinkDocument doc);
		AMLinkObjectCollection ReadPropertyMapFromFile(string iniPath, string section);
		/// <summary>Path of a file in the vault folder, null when missing.</summary>
		string GetAMEnvironmentFile(string vault, string fileName);
		AMLinkRefType GetRefTypeByName(string name);
	}
}
