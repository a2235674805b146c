// Stand-in: vault interop property.
namespace BlueCieloECM.InnoCielo.Interop.AMLink
{
	/// <summary>One mapped property; setting Value marks it changed.</summary>
	public class AMLinkProperty : AMLinkObject, IAMLinkProperty2
	{
		private object m_value;

		public string AppName { get; internal set; }
		public string AMName { get; set; }
		public amlinkUpdateDir AllowedUpdateDir { get; set; }
		public bool IsValid { get; internal set; }
		public bool IsNull => m_value == null;
		public bool IsChanged { get; internal set; }

		public object Value
		{
			get
			{
				return m_value;
			}
			set
			{
				m_value = value;
				IsChanged = true;
			}
		}

		/// <summary>Sets the value read from the vault; changed only if it differs.</summary>
		internal void Load(object value)
		{
			IsValid = !string.IsNullOrEmpty(AMName);
			IsChanged = !Equals(m_value, value);
			m_value = value;
		}
	}
}
