/*
 * Offers one radio button per WorksetRange value and preselects the button that matches m_range.
 * Only when the dialog closes with OK is the checked choice copied back into m_range, which
 * GetWorksetConfig returns afterwards.
 */
using System.Windows.Forms;
using ICRevitForms;

namespace ICRevitUtils.ICRevitForms
{
	/// <summary>
	/// Asks which worksets a new local copy opens. Until OK is pressed the choice is LastViewed.
	/// </summary>
	public class ICRevitWorksetsRange : ICRevitDialogForm
	{
		private WorksetRange m_range = WorksetRange.LastViewed;
		private readonly RadioButton[] m_radios;

		public ICRevitWorksetsRange()
			: base(ICRevitResources.STR_Title_WorksetsRange, 300, 170)
		{
			m_radios = new RadioButton[]
			{
				AddRadio("rbAll", ICRevitResources.STR_Label_WorksetsAll, WorksetRange.All),
				AddRadio("rbEditable", ICRevitResources.STR_Label_WorksetsEditable, WorksetRange.Editable),
				AddRadio("rbLastViewed", ICRevitResources.STR_Label_WorksetsLastViewed, WorksetRange.LastViewed),
				AddRadio("rbSpecify", ICRevitResources.STR_Label_WorksetsSpecify, WorksetRange.Specify),
			};
			// Indexing the array by the enum value assumes All, Editable, LastViewed and Specify
			// have the values 0 to 3, in the order the radios were added.
			m_radios[(int)m_range].Checked = true;
			AcceptButton = AddButton("btnOK", ICRevitResources.STR_Button_OK, DialogResult.OK, 130, 135);
			CancelButton = AddButton("btnCancel", ICRevitResources.STR_Button_Cancel, DialogResult.Cancel, 215, 135);
		}

		/// <summary>
		/// The range chosen with OK, else LastViewed.
		/// </summary>
		public WorksetRange GetWorksetConfig()
		{
			return m_range;
		}

		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			// Cancel or any other close keeps the earlier m_range, so a first use returns
			// LastViewed.
			if (DialogResult == DialogResult.OK)
			{
				foreach (RadioButton radio in m_radios)
				{
					if (radio.Checked)
					{
						// Tag holds the boxed WorksetRange that AddRadio stored.
						m_range = (WorksetRange)radio.Tag;
					}
				}
			}
			base.OnFormClosed(e);
		}

		private RadioButton AddRadio(string name, string text, WorksetRange range)
		{
			RadioButton radio = new RadioButton();
			radio.Name = name;
			radio.Text = text;
			radio.Tag = range;
			// Each radio sits 28 pixels below the one before it. For example, a range of value 2
			// gives a top of 12 + 28 × 2 = 68.
			radio.SetBounds(15, 12 + 28 * (int)range, 270, 24);
			Controls.Add(radio);
			return radio;
		}
	}
}
