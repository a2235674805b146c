// Stand-in: the host's transaction attribute for add-in classes.
namespace Autodesk.Revit.Attributes
{
	using System;

	/// <summary>Declares the transaction mode of a command or application.</summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class TransactionAttribute : Attribute
	{
		public TransactionAttribute(TransactionMode mode)
		{
			Mode = mode;
		}

		public TransactionMode Mode { get; }
	}
}
