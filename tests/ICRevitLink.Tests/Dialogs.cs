using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace ICRevitLink.Tests
{
	/// <summary>
	/// Answers the windows that a command opens: a timer of the test's thread ticks inside their
	/// modal loops, notes each new window's text and answers it with the next given action, or
	/// with Cancel when none is left.
	/// </summary>
	internal class Dialogs : IDisposable
	{
		public readonly List<string> Seen = new List<string>();
		private readonly Queue<Action<Form>> m_answers;
		private readonly HashSet<Form> m_answered = new HashSet<Form>();
		private readonly Timer m_timer = new Timer();

		public Dialogs(params Action<Form>[] answers)
		{
			m_answers = new Queue<Action<Form>>(answers);
			m_timer.Interval = 100;
			m_timer.Tick += OnTick;
			m_timer.Start();
		}

		/// <summary>
		/// An answer that clicks the window's button of that result.
		/// </summary>
		public static Action<Form> Click(DialogResult result)
		{
			return form =>
			{
				Button button = Controls(form).OfType<Button>().FirstOrDefault(b => b.DialogResult == result);
				if (button != null)
				{
					button.PerformClick();
				}
				else
				{
					form.DialogResult = result;
				}
			};
		}

		/// <summary>
		/// An answer that picks the file in an open or save dialog.
		/// </summary>
		public static Action<Form> File(string path)
		{
			return form =>
			{
				Controls(form).OfType<ComboBox>().First(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle != ComboBoxStyle.DropDownList).Text = path;
				Controls(form).OfType<Button>().First(b => b.Text == "Open" || b.Text == "Save").PerformClick();
			};
		}

		public static IEnumerable<Control> Controls(Control parent)
		{
			foreach (Control child in parent.Controls)
			{
				yield return child;
				foreach (Control grandChild in Controls(child))
				{
					yield return grandChild;
				}
			}
		}

		public void Dispose()
		{
			m_timer.Dispose();
		}

		private void OnTick(object sender, EventArgs e)
		{
			// A dialog object shown again, such as a file dialog in a loop, is a new window.
			m_answered.RemoveWhere(f => !f.Visible);
			foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
			{
				if (!form.Visible || m_answered.Contains(form) || form.GetType().Name == "ICRevitProgressForm")
				{
					continue;
				}
				m_answered.Add(form);
				FieldInfo text = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
				Seen.Add(text != null ? (string)text.GetValue(form) : (form.Name != "" ? form.Name : form.Text));
				// Posted, so that a window the answer opens finds this timer free to tick again.
				Action<Form> answer = m_answers.Count > 0 ? m_answers.Dequeue() : Click(DialogResult.Cancel);
				form.BeginInvoke((Action)(() => answer(form)));
			}
		}
	}
}
