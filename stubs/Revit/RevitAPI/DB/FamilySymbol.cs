// Stand-in: the host's family type element.
namespace Autodesk.Revit.DB
{
	/// <summary>A type of a family.</summary>
	public class FamilySymbol : Element
	{
		internal FamilySymbol(Document document, string name, Family family) : base(document, name, family.FamilyCategory)
		{
			Family = family;
		}

		public Family Family { get; }
	}
}
