using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace ICRevitUtils.ICRevitLink
{
    /// <summary>
    /// The content uploads deferred by NoUploadOnSave, by document: the path to upload.
    /// </summary>
    public class UploadLogBook
    {
        private Dictionary<Document, string> m_pending = new Dictionary<Document, string>();

        /// <summary>
        /// The pending upload's path, or null for none or a null document.
        /// </summary>
        public string this[Document revitDoc]
        {
            get
            {
                string path = null;
                if (revitDoc != null)
                {
                    m_pending.TryGetValue(revitDoc, out path);
                }
                return path;
            }
            set
            {
                if (revitDoc != null)
                {
                    m_pending[revitDoc] = value;
                }
            }
        }

        /// <summary>
        /// Forgets the document's pending upload; true when one was pending.
        /// </summary>
        public bool MakeUnmanaged(Document revitDoc)
        {
            return revitDoc != null && m_pending.Remove(revitDoc);
        }
    }
}
