// Stand-in: the host's arguments of the ProgressChanged event.
namespace Autodesk.Revit.DB.Events
{
	using System;

	/// <summary>Arguments of the ProgressChanged event.</summary>
	public class ProgressChangedEventArgs : EventArgs
	{
		internal ProgressChangedEventArgs(ProgressStage stage, string caption)
		{
			Stage = stage;
			Caption = caption;
		}

		public ProgressStage Stage { get; }

		public string Caption { get; }
	}
}
