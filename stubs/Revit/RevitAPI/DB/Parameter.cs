// Stand-in: the host's text parameter of an element.
namespace Autodesk.Revit.DB
{
	using System;

	/// <summary>A named text value on an element; set only inside a started transaction.</summary>
	public class Parameter
	{
		private readonly Element m_element;
		private string m_value;

		internal Parameter(Element element, string name, string value, bool readOnly)
		{
			m_element = element;
			m_value = value;
			Definition = new Definition(name);
			IsReadOnly = readOnly;
		}

		public Definition Definition { get; }

		public bool IsReadOnly { get; }

		public string AsString()
		{
			return m_value;
		}

		public bool Set(string value)
		{
			if (IsReadOnly)
			{
				throw new InvalidOperationException("The parameter is read-only.");
			}
			Transaction transaction = m_element.Document.OpenTransaction;
			if (transaction == null)
			{
				throw new InvalidOperationException("Modification of the document is forbidden: no transaction is open.");
			}
			transaction.Record(this, m_value);
			m_value = value;
			return true;
		}

		/// <summary>Puts back a value when a transaction rolls back.</summary>
		internal void Restore(string value)
		{
			m_value = value;
		}
	}
}
