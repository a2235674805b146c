// Stand-in: the host's transaction on a document.
namespace Autodesk.Revit.DB
{
	using System;
	using System.Collections.Generic;
	using Autodesk.Revit.DB.Events;

	/// <summary>Groups parameter changes; Commit raises DocumentChanged, RollBack restores the values.</summary>
	public class Transaction
	{
		private readonly Document m_document;
		private readonly List<KeyValuePair<Parameter, string>> m_undo = new List<KeyValuePair<Parameter, string>>();

		/// <summary>
		/// This stub ignores the name, and Start, Commit and RollBack return nothing, unlike Revit,
		/// which keeps the name and returns a TransactionStatus from each of these three.
		/// </summary>
		public Transaction(Document document, string name)
		{
			m_document = document;
		}

		public void Start()
		{
			if (m_document.OpenTransaction != null)
			{
				throw new InvalidOperationException("Another transaction is already open in the document.");
			}
			m_undo.Clear();
			m_document.OpenTransaction = this;
		}

		public void Commit()
		{
			End();
			m_document.IsModified = true;
			m_document.Raise(new DocumentChangedEventArgs(m_document));
		}

		public void RollBack()
		{
			End();
			for (int i = m_undo.Count - 1; i >= 0; i--)
			{
				m_undo[i].Key.Restore(m_undo[i].Value);
			}
		}

		/// <summary>Notes a parameter's value before it changes.</summary>
		internal void Record(Parameter parameter, string oldValue)
		{
			m_undo.Add(new KeyValuePair<Parameter, string>(parameter, oldValue));
		}

		private void End()
		{
			if (m_document.OpenTransaction != this)
			{
				throw new InvalidOperationException("The transaction has not been started.");
			}
			m_document.OpenTransaction = null;
		}
	}
}
