// Stand-in: the host's element id.
namespace Autodesk.Revit.DB
{
	/// <summary>Identifies an element of a document.</summary>
	public class ElementId
	{
		public ElementId(int id)
		{
			IntegerValue = id;
		}

		public int IntegerValue { get; }

		public override bool Equals(object obj)
		{
			return obj is ElementId other && other.IntegerValue == IntegerValue;
		}

		public override int GetHashCode()
		{
			return IntegerValue;
		}

		public override string ToString()
		{
			return IntegerValue.ToString();
		}
	}
}
