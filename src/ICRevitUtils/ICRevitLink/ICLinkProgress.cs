using System.Threading;
using System.Windows.Forms;

namespace ICRevitUtils.ICRevitLink
{
    /// <summary>
    /// Drives the progress bar of a running command. Values run 0 to 100; SetRange maps them into a
    /// band of the bar. With no bar attached nothing is shown.
    /// </summary>
    public class ICLinkProgress
    {
        private ProgressBar m_progBar;
        private int m_sleepInt = 10;
        private int m_rangeStart = 0;
        private int m_rangeSpan = 100;

        public void AttachCtrl(ProgressBar progBar)
        {
            m_progBar = progBar;
        }

        /// <summary>
        /// Sets the pause between two steps of RunValue and returns the one before.
        /// </summary>
        public int SetSleepInt(int sleepInt)
        {
            int oldSleepInt = m_sleepInt;
            m_sleepInt = sleepInt;
            return oldSleepInt;
        }

        public void SetRange(int start, int span)
        {
            m_rangeStart = start;
            m_rangeSpan = span;
        }

        public void ResetRange()
        {
            SetRange(0, 100);
        }

        public void SetValue(int value)
        {
            if (m_progBar != null)
            {
                m_progBar.Value = MapValue(value);
                Application.DoEvents();
            }
        }

        /// <summary>
        /// Steps the bar one by one up to the value, pausing between the steps.
        /// </summary>
        public void RunValue(int value)
        {
            if (m_progBar == null)
            {
                return;
            }
            int target = MapValue(value);
            while (m_progBar.Value < target)
            {
                ++m_progBar.Value;
                Application.DoEvents();
                Thread.Sleep(m_sleepInt);
            }
            m_progBar.Value = target;
        }

        private int MapValue(int value)
        {
            int mapped = m_rangeStart + value * m_rangeSpan / 100;
            return mapped < 0 ? 0 : (mapped > 100 ? 100 : mapped);
        }
    }
}
