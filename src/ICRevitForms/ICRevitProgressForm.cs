namespace ICRevitForms
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;
	using Autodesk.Revit.DB;
	using Autodesk.Revit.UI;
	using ICRevitUtils;

	/// <summary>
	/// A small modal window with a progress bar that runs one command once it is shown, then closes.
	/// </summary>
	public class ICRevitProgressForm : Form
	{
		private DoCommand m_command;
		private Document m_revitDoc;
		private UIApplication m_revitApp;
		private ProgressBar m_progBar;
		private Exception m_error;

		public ICRevitProgressForm(DoCommand command, Document revitDoc, UIApplication revitApp)
		{
			m_command = command;
			m_revitDoc = revitDoc;
			m_revitApp = revitApp;
			Text = ICRevitResources.STR_Common_CompanyName;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			ControlBox = false;
			StartPosition = FormStartPosition.CenterScreen;
			ClientSize = new Size(320, 32);
			m_progBar = new ProgressBar();
			m_progBar.Name = "progressBar";
			m_progBar.Dock = DockStyle.Fill;
			Controls.Add(m_progBar);
			Shown += OnShown;
		}

		/// <summary>
		/// Shows the window, runs the command in it and throws again what the command threw.
		/// </summary>
		public void RunCommand()
		{
			ShowDialog();
			if (m_error != null)
			{
				throw m_error;
			}
		}

		private void OnShown(object sender, EventArgs e)
		{
			try
			{
				m_command(m_revitDoc, Handle, m_progBar, m_revitApp);
			}
			catch (Exception ex)
			{
				m_error = ex;
			}
			Close();
		}
	}
}
