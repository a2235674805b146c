// Stand-in: the host's placed family instance.
namespace Autodesk.Revit.DB
{
	/// <summary>A placed instance of a family type; its name is the type's name.</summary>
	public class FamilyInstance : Element
	{
		internal FamilyInstance(Document document, FamilySymbol symbol) : base(document, symbol.Name, symbol.Category)
		{
			Symbol = symbol;
		}

		public FamilySymbol Symbol { get; }
	}
}
