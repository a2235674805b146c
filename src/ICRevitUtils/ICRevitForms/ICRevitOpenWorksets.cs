using System.Windows.Forms;

namespace ICRevitUtils.ICRevitForms
{
	/// <summary>
	/// Lists worksets with a check box each; checked ones are to be opened.
	/// </summary>
	public class ICRevitOpenWorksets : ICRevitDialogForm
	{
		private readonly CheckedListBox m_list;

		public ICRevitOpenWorksets()
			: base(ICRevitResources.STR_Title_OpenWorksets, 300, 300)
		{
			m_list = new CheckedListBox();
			m_list.Name = "lstWorksets";
			m_list.CheckOnClick = true;
			m_list.IntegralHeight = false;
			m_list.SetBounds(10, 10, 280, 245);
			Controls.Add(m_list);
			AcceptButton = AddButton("btnOK", ICRevitResources.STR_Button_OK, DialogResult.OK, 130, 265);
			CancelButton = AddButton("btnCancel", ICRevitResources.STR_Button_Cancel, DialogResult.Cancel, 215, 265);
		}

		public void AddWorkset(string name, bool isOpen)
		{
			m_list.Items.Add(name, isOpen);
		}

		/// <summary>
		/// Whether the named workset is checked; false for a name not in the list.
		/// </summary>
		public bool GetWorksetOpen(string name)
		{
			int index = m_list.Items.IndexOf(name);
			return index >= 0 && m_list.GetItemChecked(index);
		}
	}
}
