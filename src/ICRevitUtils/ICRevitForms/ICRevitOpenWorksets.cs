using System.Windows.Forms;

namespace ICRevitUtils.ICRevitForms
{
	/// <summary>
	/// Lists worksets with a check box each; checked ones are to be opened.
	/// </summary>
	public class ICRevitOpenWorksets : Form
	{
		private readonly CheckedListBox m_list;

		public ICRevitOpenWorksets()
		{
			Text = ICRevitResources.STR_Title_OpenWorksets;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterParent;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			ClientSize = new System.Drawing.Size(300, 300);
			m_list = new CheckedListBox();
			m_list.Name = "lstWorksets";
			m_list.CheckOnClick = true;
			m_list.IntegralHeight = false;
			m_list.SetBounds(10, 10, 280, 245);
			Controls.Add(m_list);
			AcceptButton = AddButton("btnOK", ICRevitResources.STR_Button_OK, DialogResult.OK, 130);
			CancelButton = AddButton("btnCancel", ICRevitResources.STR_Button_Cancel, DialogResult.Cancel, 215);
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

		private Button AddButton(string name, string text, DialogResult result, int left)
		{
			Button button = new Button();
			button.Name = name;
			button.Text = text;
			button.DialogResult = result;
			button.SetBounds(left, 265, 75, 25);
			Controls.Add(button);
			return button;
		}
	}
}
