// Stand-in: the host's element category.
namespace Autodesk.Revit.DB
{
	using System;

	/// <summary>A category such as "Title Blocks"; its built-in value comes from the name.</summary>
	public class Category
	{
		internal Category(string name)
		{
			Name = name;
			BuiltInCategory builtIn;
			BuiltIn = Enum.TryParse("OST_" + name.Replace(" ", ""), out builtIn) ? builtIn : BuiltInCategory.INVALID;
		}

		public string Name { get; }

		internal BuiltInCategory BuiltIn { get; }
	}
}
