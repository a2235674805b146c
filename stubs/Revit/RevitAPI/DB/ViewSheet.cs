// Stand-in: the host's sheet view.
namespace Autodesk.Revit.DB
{
	/// <summary>A drawing sheet; a placeholder sheet is only listed, not drawn.</summary>
	public class ViewSheet : View
	{
		internal ViewSheet(Document document, string name, string number, bool placeholder) : base(document, name, new Category("Sheets"))
		{
			SheetNumber = number;
			IsPlaceholder = placeholder;
		}

		public string SheetNumber { get; }

		public bool IsPlaceholder { get; }
	}
}
