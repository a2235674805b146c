namespace ICRevitUtils
{
    using Autodesk.Revit.DB;
	using ICRevitForms;

	/// <summary>
	/// Revit file type codes for references
	/// </summary>
	internal enum RefTypeCode
	{
		None = 0,
		General,
		Model,
		CAD = 4,
		DWF = 8,
		Keynote = 16,
		Decal = 32,
		/// <summary>
		/// Sum of distinct bits: 1+2+4+8+16+32 = 63. Every native flag is set.
		/// </summary>
		Cat_Native = General + Model + CAD + DWF + Keynote + Decal,
		Central = 64,
		/// <summary>
		/// 63 + 64 = 127, which is all native flags plus Central.
		/// </summary>
		Cat_Synced = Cat_Native + Central,
		Exported=128
	}
}
