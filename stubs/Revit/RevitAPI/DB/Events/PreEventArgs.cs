// Stand-in: the host's base for events raised before an action, which may cancel it.
namespace Autodesk.Revit.DB.Events
{
	using System;

	/// <summary>Arguments of a cancellable event.</summary>
	public abstract class PreEventArgs : EventArgs
	{
		private bool m_cancelled;

		public bool Cancellable
		{
			get { return true; }
		}

		public void Cancel()
		{
			m_cancelled = true;
		}

		public bool IsCancelled()
		{
			return m_cancelled;
		}
	}
}
