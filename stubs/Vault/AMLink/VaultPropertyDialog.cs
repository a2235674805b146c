// Stand-in: the vault's property dialog, plain WinForms.
namespace BlueCieloECM.InnoCielo.Interop.AMLink
{
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using System.Windows.Forms;

	/// <summary>Lists a record's properties in a grid; OK collects the edited values in Edits.</summary>
	internal class VaultPropertyDialog : Form
	{
		private readonly DataGridView m_grid = new DataGridView();
		private readonly Dictionary<string, object> m_values;

		internal VaultPropertyDialog(string title, Dictionary<string, object> values, bool editable)
		{
			m_values = values;
			Name = "VaultPropertyDialog";
			Text = "Properties: " + title;
			Width = 480;
			Height = 360;
			m_grid.Name = "Properties";
			m_grid.Dock = DockStyle.Fill;
			m_grid.ReadOnly = !editable;
			m_grid.AllowUserToAddRows = editable;
			m_grid.AllowUserToDeleteRows = false;
			m_grid.Columns.Add("Name", "Name");
			m_grid.Columns.Add("Value", "Value");
			m_grid.Columns[1].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
			foreach (KeyValuePair<string, object> value in values)
			{
				int row = m_grid.Rows.Add(value.Key, ValueText(value.Value));
				m_grid.Rows[row].Cells[0].ReadOnly = true;
			}
			Button ok = new Button { Name = "OK", Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Right };
			Button cancel = new Button { Name = "Cancel", Text = "Cancel", DialogResult = DialogResult.Cancel, Dock = DockStyle.Right };
			Panel buttons = new Panel { Dock = DockStyle.Bottom, Height = 30 };
			buttons.Controls.Add(ok);
			buttons.Controls.Add(cancel);
			Controls.Add(m_grid);
			Controls.Add(buttons);
			AcceptButton = ok;
			CancelButton = cancel;
			FormClosing += (s, e) => Collect();
		}

		/// <summary>Changed or added values by name, typed like the stored value where it parses.</summary>
		internal Dictionary<string, object> Edits { get; } = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

		private static string ValueText(object value)
		{
			return value is DateTime ? ((DateTime)value).ToString("s") : Convert.ToString(value, CultureInfo.InvariantCulture) ?? "";
		}

		private void Collect()
		{
			if (DialogResult != DialogResult.OK)
			{
				return;
			}
			m_grid.EndEdit();
			foreach (DataGridViewRow row in m_grid.Rows)
			{
				string name = Convert.ToString(row.Cells[0].Value);
				string text = Convert.ToString(row.Cells[1].Value) ?? "";
				object old;
				if (row.IsNewRow || string.IsNullOrWhiteSpace(name) || (m_values.TryGetValue(name, out old) && ValueText(old) == text))
				{
					continue;
				}
				object value = text;
				DateTime date;
				int number;
				bool flag;
				if (old is DateTime && DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
				{
					value = date;
				}
				else if (old is int && int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
				{
					value = number;
				}
				else if (old is bool && bool.TryParse(text, out flag))
				{
					value = flag;
				}
				Edits[name.Trim()] = value;
			}
		}
	}
}
