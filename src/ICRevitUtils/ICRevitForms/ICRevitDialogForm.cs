using System.Windows.Forms;

namespace ICRevitUtils.ICRevitForms
{
	/// <summary>
	/// A fixed-size dialog of the add-in, with buttons that close it with their result.
	/// </summary>
	public class ICRevitDialogForm : Form
	{
		public ICRevitDialogForm(string title, int width, int height)
		{
			Text = title;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterParent;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			ClientSize = new System.Drawing.Size(width, height);
		}

		protected Button AddButton(string name, string text, DialogResult result, int left, int top)
		{
			Button button = new Button();
			button.Name = name;
			button.Text = text;
			button.DialogResult = result;
			button.SetBounds(left, top, 75, 25);
			Controls.Add(button);
			return button;
		}
	}
}
