// Stand-in: the host's regeneration attribute for add-in classes.
namespace Autodesk.Revit.Attributes
{
	using System;

	/// <summary>Declares the regeneration option of a command or application.</summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class RegenerationAttribute : Attribute
	{
		public RegenerationAttribute(RegenerationOption option)
		{
			Option = option;
		}

		public RegenerationOption Option { get; }
	}
}
