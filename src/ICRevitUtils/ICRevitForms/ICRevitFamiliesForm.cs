/*
 * Builds a resizable window that lists families in three columns (name, category, instance count)
 * above a Close button. Callers add the rows one at a time with AddItem before showing it.
 */
using System.Windows.Forms;
using ICRevitUtils.ICRevitLink;

namespace ICRevitUtils.ICRevitForms
{
	/// <summary>
	/// Shows the families of a model, one row each with what the family inspector found.
	/// </summary>
	public class ICRevitFamiliesForm : Form
	{
		private readonly ListView m_list;

		public ICRevitFamiliesForm()
		{
			Text = ICRevitResources.STR_Title_Families;
			StartPosition = FormStartPosition.CenterParent;
			MinimizeBox = false;
			ShowInTaskbar = false;
			ClientSize = new System.Drawing.Size(460, 340);
			m_list = new ListView();
			m_list.Name = "lvFamilies";
			m_list.View = View.Details;
			m_list.FullRowSelect = true;
			m_list.SetBounds(10, 10, 440, 285);
			// Anchoring on all four sides makes the list grow and shrink with the window, while
			// the Close button stays pinned to the bottom-right corner.
			m_list.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			m_list.Columns.Add(ICRevitResources.STR_Column_Family, 200);
			m_list.Columns.Add(ICRevitResources.STR_Column_Category, 150);
			m_list.Columns.Add(ICRevitResources.STR_Column_Instances, 80, HorizontalAlignment.Right);
			Controls.Add(m_list);
			Button close = new Button();
			close.Name = "btnClose";
			close.Text = ICRevitResources.STR_Button_Close;
			close.DialogResult = DialogResult.OK;
			close.SetBounds(375, 305, 75, 25);
			close.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			Controls.Add(close);
			// Close serves as both the accept and the cancel button, so Enter, Esc and a click on
			// it all close the window with OK.
			AcceptButton = close;
			CancelButton = close;
		}

		public void AddItem(string name, FamilyData data)
		{
			// A family without a category gets an empty cell. The count is written as plain text.
			m_list.Items.Add(new ListViewItem(new string[] { name, data.m_category ?? "", data.m_instanceCount.ToString() }));
		}
	}
}
