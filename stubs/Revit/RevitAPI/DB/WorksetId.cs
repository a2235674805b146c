// Stand-in: the host's workset id.
namespace Autodesk.Revit.DB
{
	/// <summary>Identifies a workset of a document.</summary>
	public class WorksetId
	{
		public WorksetId(int id)
		{
			IntegerValue = id;
		}

		public int IntegerValue { get; }

		public override bool Equals(object obj)
		{
			return obj is WorksetId other && other.IntegerValue == IntegerValue;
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
