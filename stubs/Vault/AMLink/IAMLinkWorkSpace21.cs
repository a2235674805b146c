// Stand-in: vault interop workspace interface, version 21.
namespace BlueCieloECM.InnoCielo.Interop.AMLink
{
	/// <summary>Bulk import.</summary>
	public interface IAMLinkWorkSpace21
	{
		/// <summary>Imports each path inside the workspace folder and returns their records.</summary>
		AMLinkDocumentCollection ImportAMLinkDocuments(System.Array paths, object docTypes, object folders, bool silent);
	}
}
