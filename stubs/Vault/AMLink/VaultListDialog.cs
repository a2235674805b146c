// Stand-in: the vault's structure and where-used list, plain WinForms.
namespace BlueCieloECM.InnoCielo.Interop.AMLink
{
	using System.Collections.Generic;
	using System.Windows.Forms;

	/// <summary>A list of documents with name, reference type and path.</summary>
	internal class VaultListDialog : Form
	{
		internal VaultListDialog(string title, List<string[]> rows)
		{
			Name = "VaultListDialog";
			Text = title;
			Width = 560;
			Height = 320;
			ListView list = new ListView { Name = "Documents", Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true };
			list.Columns.Add("Name", 160);
			list.Columns.Add("Type", 80);
			list.Columns.Add("Path", 300);
			foreach (string[] row in rows)
			{
				list.Items.Add(new ListViewItem(row));
			}
			Button ok = new Button { Name = "OK", Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Right };
			Button cancel = new Button { Name = "Cancel", Text = "Cancel", DialogResult = DialogResult.Cancel, Dock = DockStyle.Right };
			Panel buttons = new Panel { Dock = DockStyle.Bottom, Height = 30 };
			buttons.Controls.Add(ok);
			buttons.Controls.Add(cancel);
			Controls.Add(list);
			Controls.Add(buttons);
			AcceptButton = ok;
			CancelButton = cancel;
		}
	}
}
