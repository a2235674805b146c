using System;
using System.Runtime.InteropServices;

namespace ICRevitUtils
{
    /// <summary>
    /// Holds one interop object and releases it on Dispose when it is a real COM object.
    /// </summary>
    public class ComObject<T> : IDisposable where T : class
    {
        private T m_rawType;

        public ComObject() { }

        public ComObject(T rawType)
        {
            m_rawType = rawType;
        }

        public T RawType
        {
            get { return m_rawType; }
        }

        public bool IsNull
        {
            get { return m_rawType == null; }
        }

        /// <summary>
        /// Releases the object held so far and holds the given one instead.
        /// </summary>
        public void Attach(T rawType)
        {
            Dispose();
            m_rawType = rawType;
        }

        public void Dispose()
        {
            if (m_rawType != null && Marshal.IsComObject(m_rawType))
            {
                Marshal.ReleaseComObject(m_rawType);
            }
            m_rawType = null;
        }
    }
}
