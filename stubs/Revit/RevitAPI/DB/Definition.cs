// Stand-in: the host's parameter definition.
namespace Autodesk.Revit.DB
{
	/// <summary>The name of a parameter.</summary>
	public class Definition
	{
		internal Definition(string name)
		{
			Name = name;
		}

		public string Name { get; }
	}
}
