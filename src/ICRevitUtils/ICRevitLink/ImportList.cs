using System;
using System.Collections.Generic;
using System.IO;
using BlueCieloECM.InnoCielo.Interop.AMLink;

namespace ICRevitUtils.ICRevitLink
{
    /// <summary>
    /// The files an export writes: a snapshot of the export folder before it, then the files that
    /// are new or changed after it.
    /// </summary>
    public class ImportList
    {
        private Dictionary<string, DateTime> m_before = new Dictionary<string, DateTime>(StringComparer.OrdinalIgnoreCase);
        private List<string> m_exported = new List<string>();
        private string m_prefixName;
        private long m_runner;

        /// <summary>
        /// The export path when the vault already held a document there before the export.
        /// </summary>
        public string PrefixName
        {
            get { return m_prefixName; }
        }

        public int Count
        {
            get { return m_exported.Count; }
        }

        public void DirectoryBefore(string exportPath, ComObject<IAMLinkWorkSpace11> workSpace)
        {
            DirectoryClear();
            string folder = ExportFolder(exportPath);
            if (Directory.Exists(folder))
            {
                foreach (string path in Directory.GetFiles(folder))
                {
                    m_before[path] = File.GetLastWriteTimeUtc(path);
                }
            }
            try
            {
                using (ComObject<AMLinkDocument> linkDoc = new ComObject<AMLinkDocument>(workSpace.RawType.GetAMLinkDocFromPath(exportPath)))
                {
                    if (!linkDoc.IsNull)
                    {
                        m_prefixName = exportPath;
                    }
                }
            }
            catch
            {
                // No vault document at the export path.
            }
        }

        /// <summary>
        /// Collects the new or changed files; true when there are any.
        /// </summary>
        public bool DirectoryAfter(string exportPath)
        {
            m_exported.Clear();
            string folder = ExportFolder(exportPath);
            if (Directory.Exists(folder))
            {
                foreach (string path in Directory.GetFiles(folder))
                {
                    DateTime written;
                    if (!m_before.TryGetValue(path, out written) || written != File.GetLastWriteTimeUtc(path))
                    {
                        m_exported.Add(path);
                    }
                }
            }
            return m_exported.Count > 0;
        }

        /// <summary>
        /// The first exported file, or null; runner is its position in the list.
        /// </summary>
        public string GetFirst(out long runner)
        {
            m_runner = 0;
            return GetNext(out runner);
        }

        public string GetNext(out long runner)
        {
            runner = m_runner;
            return m_runner < m_exported.Count ? m_exported[(int)m_runner++] : null;
        }

        public void DirectoryClear()
        {
            m_before.Clear();
            m_exported.Clear();
            m_prefixName = null;
            m_runner = 0;
        }

        private static string ExportFolder(string exportPath)
        {
            return Directory.Exists(exportPath) ? exportPath : Path.GetDirectoryName(exportPath);
        }
    }
}
