// Stand-in: the host's workset.
namespace Autodesk.Revit.DB
{
	/// <summary>A workset of a workshared model.</summary>
	public class Workset
	{
		internal Workset(WorksetId id, string name, bool isOpen, bool isEditable)
		{
			Id = id;
			Name = name;
			IsOpen = isOpen;
			IsEditable = isEditable;
		}

		public WorksetId Id { get; }

		public string Name { get; }

		public bool IsOpen { get; internal set; }

		public bool IsEditable { get; }

		internal WorksetKind Kind
		{
			get { return WorksetKind.UserWorkset; }
		}
	}
}
