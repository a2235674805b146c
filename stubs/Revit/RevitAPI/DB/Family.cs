// Stand-in: the host's family element.
namespace Autodesk.Revit.DB
{
	/// <summary>A loaded family of a category.</summary>
	public class Family : Element
	{
		internal Family(Document document, string name, Category familyCategory) : base(document, name, null)
		{
			FamilyCategory = familyCategory;
		}

		public Category FamilyCategory { get; }
	}
}
