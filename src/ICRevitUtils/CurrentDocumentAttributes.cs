namespace ICRevitUtils
{
    /// <summary>
    /// What the handler knows of the active document: its path and whether it is a vault document,
    /// workshared and hybrid. Callers change the fields through the object the handler returns.
    /// </summary>
    public class CurrentDocumentAttributes
    {
        public string m_docPath;
        public bool m_isMeridian;
        public bool m_isShared;
        public bool m_isHybrid;

        public void SetToNoDocument()
        {
            m_docPath = null;
            m_isMeridian = false;
            m_isShared = false;
            m_isHybrid = false;
        }
    }
}
