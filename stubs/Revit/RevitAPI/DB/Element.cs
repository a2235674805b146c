// Stand-in: the host's element of a document.
namespace Autodesk.Revit.DB
{
	using System.Collections.Generic;
	using System.Linq;

	/// <summary>An element with a name, an id, a category and parameters.</summary>
	public class Element
	{
		internal Element(Document document, string name, Category category)
		{
			Document = document;
			Name = name;
			Category = category;
			Id = document.Add(this);
		}

		public string Name { get; }

		public ElementId Id { get; }

		public Category Category { get; }

		internal Document Document { get; }

		internal List<Parameter> Parameters { get; } = new List<Parameter>();

		/// <summary>The parameters with this name; an empty list when none.</summary>
		public IList<Parameter> GetParameters(string name)
		{
			return Parameters.Where(p => p.Definition.Name == name).ToList();
		}
	}
}
