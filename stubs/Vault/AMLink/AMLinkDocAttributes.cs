// Stand-in: vault interop document attributes.
namespace BlueCieloECM.InnoCielo.Interop.AMLink
{
	/// <summary>Attributes of a record: stored content size and the multi-sheet flag.</summary>
	public class AMLinkDocAttributes : IAMLinkDocAttributes1
	{
		private readonly bool m_multiSheet;

		internal AMLinkDocAttributes(long docSize, bool multiSheet)
		{
			DocSize = docSize;
			m_multiSheet = multiSheet;
		}

		/// <summary>Size of the stored content, 0 when none was uploaded.</summary>
		public long DocSize { get; }

		public object get_DocumentAttribute(amlinkDocAttributesType type)
		{
			return type == amlinkDocAttributesType.amlinkDocAttrCoreServicesOther ? (object)m_multiSheet : null;
		}
	}
}
