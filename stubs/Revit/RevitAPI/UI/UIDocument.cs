// Stand-in: the host's document as shown in the user interface.
namespace Autodesk.Revit.UI
{
	using Autodesk.Revit.DB;

	/// <summary>A document open in the user interface.</summary>
	public class UIDocument
	{
		internal UIDocument(Document document)
		{
			Document = document;
		}

		public Document Document { get; }
	}
}
