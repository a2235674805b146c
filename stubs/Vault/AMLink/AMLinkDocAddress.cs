// Stand-in: vault interop document address.
namespace BlueCieloECM.InnoCielo.Interop.AMLink
{
	/// <summary>Where a record lives: its id and its vault.</summary>
	public class AMLinkDocAddress
	{
		internal AMLinkDocAddress(string documentId, string vaultAddress)
		{
			DocumentID = documentId;
			VaultAddress = vaultAddress;
		}

		public string DocumentID { get; }
		public string VaultAddress { get; }
	}
}
