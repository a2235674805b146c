/*
 * Bridges Revit document events to a COM link workspace that keeps Revit files, their properties,
 * references and cached content in step with a vault. InitHandler must run first: it creates the
 * shared workspace and the progress, detached-path, export-list, upload-log and current-document
 * helpers that the other methods use. Event handlers for open, save, close, synchronize and export
 * resolve a Revit document to a link document through GetLinkDocument. They then call
 * SyncProperties, SyncContent, SyncReferencesToDatabase or UpdateWorksharingProperty, OR the
 * returned change flags together and pass the result to ApplayChangesToDbase. Property mappings
 * and worksharing settings come from an INI file that is looked up in the document's vault.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Text;
using System.Diagnostics;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.Attributes;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Runtime.InteropServices;
using System.Reflection;
using System.Threading;
using System.IO;
using ICRevitUtils.ICRevitLink;
using ICRevitUtils.ICRevitForms;
using ICRevitForms;
using BlueCieloECM.InnoCielo.Interop.BCPropStorage;
using BlueCieloECM.InnoCielo.Interop.AMLink;
using System.Globalization;

namespace ICRevitUtils
{
    /// <summary>
    /// Each instance owns one workspace and releases it on disposal. ReadRegOptions, NoUploadOnSave
    /// and NoUploadOnClose are inherited from the RevitRegistryOptions base.
    /// </summary>
    public class ICRevitHandler : RevitRegistryOptions, IDisposable
    {
        /// <summary>
        /// COM wrapper around the link workspace. It is null until InitHandler runs and null again
        /// after Dispose, and every workspace call goes through RawType.
        /// </summary>
        private ComObject<IAMLinkWorkSpace11> m_ICWorkSpace;
        private ICLinkProgress m_Progress;
        /// <summary>
        /// Maps a document's GetHashCode to its last full path. It covers workshared documents
        /// whose PathName is only a bare file name, is filled on open and save, is read by
        /// GetDocPathName and is cleared on close.
        /// </summary>
        private Dictionary<int, string> m_centralDetached;
        /// <summary>
        /// Snapshot of the export folder. DirectoryBefore and DirectoryAfter around an export
        /// produce the new files to import, and the snapshot is cleared at the end of
        /// OnAfterDocumentsExport.
        /// </summary>
        private ImportList m_importExported;
        /// <summary>
        /// Keyed by document. It holds the paths whose content upload was deferred because
        /// NoUploadOnSave is set, so that OnBeforeDocumentClose or ManageProjectUpload can push the
        /// content later.
        /// </summary>
        private UploadLogBook m_uploadLogBook;
        /// <summary>
        /// Cached result of GetDocumentAttributes, recomputed only when the document path changes.
        /// </summary>
        private CurrentDocumentAttributes m_currentDocAttrs;
        /// <summary>
        /// True only while ExportToHybridDWF runs its own export, so that the export event handlers
        /// ignore that export.
        /// </summary>
        private bool m_ownExport;
        /// <summary>
        /// One-shot flag set by OnSyncDocumentToCentral and reset by OnUpdateToCentral. It lets a
        /// local copy's own link document be updated during one synchronize.
        /// </summary>
        private bool m_SaveLocal;
        private bool m_silentMode;

        /// <summary>
        /// Name of the vault environment INI file that holds the PropertyMap, Settings, Worksharing
        /// and ImportExport sections.
        /// </summary>
        private const string m_iniFileName = "AMRevit.ini";
        private const string m_iniSectionCDWF = "CDWFTransitionsToWC";
        /// <summary>
        /// Owner prefix in a property map AppName, compared without case, that marks per-sheet
        /// entries. These entries are handled by SyncMultiProperties instead of ApplayRevitProps.
        /// </summary>
        private const string m_mtbMultiPropSet = "Multiple Sheets";
        /// <summary>
        /// Name of the document stream that stores the per-sheet property table.
        /// </summary>
        private const string m_mtbStreamName = "MultiTB";
        /// <summary>
        /// Application tag written into the per-sheet table; reading the table back requires an
        /// exact, case-sensitive match with it.
        /// </summary>
        private const string m_mtbApplication = "Revit Link";
        /// <summary>
        /// Used both as the Revit parameter looked up on title blocks and as the AppName of the
        /// fixed sheet-number column.
        /// </summary>
        private const string m_mtbSheetAppName = "Sheet Number";
        private const string m_mtbSheetTblName = "Layout";
        /// <summary>
        /// AppName of the fixed column that holds, for each sheet, the title block instance name.
        /// </summary>
        private const string m_mtbBlockAppName = "_BlockName";
        private const string m_mtbBlockTblName = "BlockName";
        /// <summary>
        /// Command names passed to the external sync helper after DWG exports.
        /// </summary>
        private const string m_cmdNameSyncRefs = "SyncRefsFromFile,CleanUpRefTree";
        /// <summary>
        /// E_ABORT is swallowed by RunLinkCommonDialog. Both codes make OnUpdateMTBProperties
        /// report that the caller should skip its step.
        /// </summary>
        private const int E_ABORT = -2147467260;
        private const int E_FAILCURRENT = -2147196921;

        /// <summary>
        /// Win32 INI reader that returns the number of characters copied; GetProfileString uses
        /// this count to detect a buffer that was too small.
        /// </summary>
        [DllImport("KERNEL32.DLL", CharSet = CharSet.Unicode, SetLastError = true,
        ExactSpelling = true, EntryPoint = "GetPrivateProfileStringW", CallingConvention = CallingConvention.StdCall)]
        private static extern int GetPrivateProfileString(
        string lpAppName,
        string lpKeyName,
        string lpDefault,
        string lpReturnString,
        int nSize,
        string lpFilename);

        public ICRevitHandler() { }

        /// <summary>
        /// Falls back to Dispose so the COM workspace is still released when the caller never
        /// disposes the handler.
        /// </summary>
        ~ICRevitHandler()
        {
            Dispose();
        }

        /// <summary>
        /// Releases the workspace once; a second call, or a call before InitHandler, returns at the
        /// null check. Finalization is suppressed only after a release has happened.
        /// </summary>
        public void Dispose()
        {
            if (m_ICWorkSpace == null)
            {
                return;
            }
            m_ICWorkSpace.Dispose();
            m_ICWorkSpace = null;
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Must run before any other member, because it creates the workspace and every helper
        /// object the handlers use. Throws ICRevitError when the COM workspace cannot be created.
        /// </summary>
        public void InitHandler()
        {
            // Setting false here does not reach SetOwner, which would need the workspace that is
            // only created below.
            SilentMode = false;
            ReadRegOptions();

            // The wrapper created here is owned by this handler and is released in Dispose.
            m_ICWorkSpace = new ComObject<IAMLinkWorkSpace11>(new AMLinkWorkSpaceClass());
            if (m_ICWorkSpace.IsNull)
            {
                throw new ICRevitError(ICRevitResources.STR_ErrMsg_UnspecifiedError);
            }

            // Resolving the type of workspace interface:
            //  a.) older interface, Initialise is called,
            //  b.) last interface, InitialiseEx2 is called.
            IAMLinkWorkSpace20 workSpace20 = null;
            // Workspaces that implement IAMLinkWorkSpace20 get InitialiseEx2 with the Revit client
            // ID; older workspaces fall back to Initialise.
            if ((workSpace20 = m_ICWorkSpace.RawType as IAMLinkWorkSpace20) == null)
            {
                m_ICWorkSpace.RawType.Initialise();
            }
            else
            {
                workSpace20.InitialiseEx2(amlinkAccessMode.amlinkAccessDefault, amlinkClientID.amlinkClientRevit);
            }

            // The feature value is the INI name and section joined by a slash, giving
            // "AMRevit.ini/CDWFTransitionsToWC".
            string cdwfOption = m_iniFileName + '/' + m_iniSectionCDWF;
            m_ICWorkSpace.RawType.set_FeatureValue(
                    amlinkFeature.amlinkFeatureReservedPositions,
                    cdwfOption);
            // Runs after initialisation because SetOwner writes EnableUI on the workspace.
            SetOwner(System.IntPtr.Zero);
            m_Progress = new ICLinkProgress();
            m_centralDetached = new Dictionary<int, string>();
            m_importExported = new ImportList();
            m_uploadLogBook = new UploadLogBook();
            m_currentDocAttrs = new CurrentDocumentAttributes();
        }

        /// <summary>
        /// Turning silent mode on calls SetOwner at once, which disables workspace UI, so it needs
        /// InitHandler to have created the workspace first. Turning it off does not re-enable UI
        /// until SetOwner is called again.
        /// </summary>
        public bool SilentMode
        {
            get
            {
                return m_silentMode;
            }
            set
            {
                if ((m_silentMode = value) == true)
                {
                    SetOwner(IntPtr.Zero);
                }
            }
        }

        /// <summary>
        /// Chooses the window passed to the workspace as EnableUI: 0 in silent mode, the given
        /// handle when it is non-zero, and otherwise the main window handle of the current process.
        /// </summary>
        public void SetOwner(IntPtr hwndOwner)
        {
            if (SilentMode)
            {
                m_ICWorkSpace.RawType.EnableUI = 0;
                return;
            }
            if (hwndOwner != IntPtr.Zero)
            {
                m_ICWorkSpace.RawType.EnableUI = hwndOwner.ToInt32();
                return;
            }
            m_ICWorkSpace.RawType.EnableUI = Process.GetCurrentProcess().MainWindowHandle.ToInt32();
        }

        /// <summary>
        /// The attached bar receives the progress stages that later operations set through
        /// m_Progress.
        /// </summary>
        public void SetProgCtrl(ProgressBar progBar)
        {
            m_Progress.AttachCtrl(progBar);
        }

        /// <summary>
        /// Runs the progress to iValue with a temporary sleep interval, then restores the previous
        /// interval that SetSleepInt returned.
        /// </summary>
        public void RunProgValue(int iValue, int iSlpInt)
        {
            int iSlpIntDef = m_Progress.SetSleepInt(iSlpInt);
            m_Progress.RunValue(iValue);
            m_Progress.SetSleepInt(iSlpIntDef);
        }

        /// <summary>
        /// Opens document in AutoManager Link workspace in readonly mode.
        /// </summary>
        public ComObject<AMLinkDocument> GetLinkDocument(string docPath)
        {
            // A wrapper is returned in every case. A null or empty path, or a lookup that throws,
            // yields a wrapper whose IsNull is true, and callers must test it.
            AMLinkDocument linkDoc = null;

            if (!string.IsNullOrEmpty(docPath))
            {
                try
                {
                    linkDoc = m_ICWorkSpace.RawType.GetAMLinkDocFromPath(docPath);
                }
                catch
                {
                    // guess link document object cannot be created... checked by the calling context.
                }
            }
            return new ComObject<AMLinkDocument>(linkDoc);
        }

        /// <summary>
        /// Resolves the path through GetDocPathName, so detached workshared documents use their
        /// remembered full path; a null document takes the empty-path case.
        /// </summary>
        public ComObject<AMLinkDocument> GetLinkDocument(Document revitDoc)
        {
            if (revitDoc == null)
            {
                return GetLinkDocument(string.Empty);
            }
            return GetLinkDocument(GetDocPathName(revitDoc));
        }

        /// <summary>
        /// Records the reload time in the vault property named by the INI key
        /// ReloadedLatestChangesDate. It commits only when that property was configured and
        /// written.
        /// </summary>
        public void OnUpdateFromCentral(Document revitDoc)
        {
            using (ComObject<AMLinkDocument> linkDoc = GetLinkDocument(revitDoc))
            {
                bool save = false;
                if (linkDoc.IsNull)
                {
                    return;
                }

                // UpdateWorksharingProperty returns false when the INI names no property for this
                // key, so the apply below passes false.
                save |= UpdateWorksharingProperty(linkDoc, "ReloadedLatestChangesDate", DateTime.Now);
                linkDoc.RawType.ApplayChangesToDbase(save);
            }
        }

        /// <summary>
        /// Stamps the synchronize time, then updates link documents depending on whether the active
        /// file is the central model or a local copy. GetWorksharingCentralFileName returns null
        /// for files that are not workshared. Such files count as not central, and the second block
        /// finds no link document for the null path.
        /// </summary>
        public void OnUpdateToCentral(Document revitDoc)
        {
            string centralFile = GetWorksharingCentralFileName(revitDoc);
            bool curDocIsCentral = string.Compare(revitDoc.PathName, centralFile, true) == 0;

            using (ComObject<AMLinkDocument> linkDoc = GetLinkDocument(revitDoc))
            {
                if (!linkDoc.IsNull)
                {
                    bool save = false;
                    save |= UpdateWorksharingProperty(linkDoc, "SynchronizedWithCentralDate", DateTime.Now);

                    // For the central model itself, properties, content and references are pushed,
                    // and then the document is released.
                    if (curDocIsCentral)
                    {
                        save |= UpdateSavedDocument(revitDoc, linkDoc);
                        // ReleaseCentralDoc returns false without touching the document, so it
                        // adds nothing to save.
                        save |= ReleaseCentralDoc(linkDoc, true);
                    }
                    else if (m_SaveLocal && ((linkDoc.RawType as IAMLinkDocument10).IsWritable))
                    {
                        // A local copy's own link document is updated only when
                        // OnSyncDocumentToCentral asked for it and the document is writable.
                        save |= UpdateSavedDocument(revitDoc, linkDoc);
                    }

                    linkDoc.RawType.ApplayChangesToDbase(save);
                }
            }
            // Reset so that the request from OnSyncDocumentToCentral applies to one synchronize
            // only.
            m_SaveLocal = false;

            // For a local copy, the central's link document receives this local document's
            // properties, content and references, because the synchronize changed the central
            // file.
            if (!curDocIsCentral)
            {
                using (ComObject<AMLinkDocument> linkDoc = GetLinkDocument(centralFile))
                {
                    if (!linkDoc.IsNull)
                    {
                        bool save = false;
                        save |= UpdateSavedDocument(revitDoc, linkDoc);
                        save |= ReleaseCentralDoc(linkDoc, true);

                        linkDoc.RawType.ApplayChangesToDbase(save);
                    }
                }
            }
        }

        /// <summary>
        /// Returns true to cancel the open; LocateReferences does the work.
        /// </summary>
        public bool OnBeforeDocumentOpen(string openPath)
        {
            return LocateReferences(openPath);
        }

        /// <summary>
        /// Workshared files without a central path are remembered in m_centralDetached, and files
        /// with a central path refresh the central's cached content read-only. Then, if the opened
        /// file is itself in the vault, vault property values are written into the Revit document.
        /// </summary>
        public void OnAfterDocumentOpen(Document openDoc)
        {
            if (openDoc.IsWorkshared)
            {
                string centralFile = GetWorksharingCentralFileName(openDoc);
                if (string.IsNullOrWhiteSpace(centralFile))
                {
                    string filePath = openDoc.PathName;
                    string fileName = Path.GetFileName(filePath);
                    int hash = openDoc.GetHashCode();

                    // Only a PathName with a folder part is worth remembering: "a.rvt" equals its
                    // own GetFileName result, "C:\p\a.rvt" does not. An existing entry for the
                    // same hash is kept.
                    if ((string.Compare(filePath, fileName, true) != 0)
                        && !m_centralDetached.ContainsKey(hash))
                    {
                        m_centralDetached.Add(hash, filePath);
                    }
                }
                else
                {
                    using (ComObject<AMLinkDocument> linkDoc = GetLinkDocument(centralFile))
                    {
                        if (!linkDoc.IsNull)
                        {
                            // The central's cache is synced read-only (toRepository false), so
                            // nothing is uploaded here.
                            SyncContent(linkDoc, false);
                        }
                    }
                }
            }

            using (ComObject<AMLinkDocument> linkDoc = GetLinkDocument(openDoc))
            {
                if (linkDoc.IsNull)
                {
                    // If the this Revit doc is not imported to AM then opened for "read only" purpose
                    // then there is nothing to do...
                    return;
                }
                // The ToFile direction pulls vault values into Revit and throws ICRevitError when
                // the link document cannot be edited. It returns false, so ApplayChangesToDbase
                // receives false here.
                bool save = SyncProperties(openDoc, linkDoc, PropActionDir.ToFile);

                linkDoc.RawType.ApplayChangesToDbase(save);
            }
        }

        public void OnBeforeDocumentSave(Document revitDoc)
        {
        }

        /// <summary>
        /// Pushes a saved Revit document to its link document in this order: properties from Revit,
        /// content (or a deferred-upload entry when NoUploadOnSave is set), references, and the
        /// comma-separated list of editable worksets. SyncProperties in the FromFile direction
        /// returns true, so the combined result is true whenever the steps complete. The caller
        /// passes that result to ApplayChangesToDbase.
        /// </summary>
        public bool UpdateSavedDocument(Document revitDoc, ComObject<AMLinkDocument> linkDoc)
        {
            bool save = false;

            save |= SyncProperties(revitDoc, linkDoc, PropActionDir.FromFile);

            if (NoUploadOnSave)
            {
                // Deferred upload: the document's path is logged so that OnBeforeDocumentClose or
                // ManageProjectUpload can upload the content later.
                m_uploadLogBook[revitDoc] = revitDoc?.PathName;
            }
            else
            {
                // SyncContent returns true only for versioned files, where content was pushed.
                save |= SyncContent(linkDoc, true);
            }

            // Sync Link document references
            save |= SyncReferencesToDatabase(revitDoc, linkDoc);

            // Updates saved worksharing stamps for workflows
            // and maybe for future use.
            save |= UpdateWorksharingProperty(
                linkDoc,
                "EditableWorksets",
                GetWorksetsList(revitDoc, ',', true));

            return save;
        }

        /// <summary>
        /// A Save As can move the file, so a remembered detached path is replaced with the new full
        /// path. Remove returns true only when an entry existed, so no new entries are added here.
        /// </summary>
        public void OnAfterDocumentSave(Document savedDoc, bool isNew = false)
        {
            // Adjusts mapping between the filenames and path
            string filePath = savedDoc.PathName;
            string fileName = Path.GetFileName(filePath);
            int hash = savedDoc.GetHashCode();

            if ((string.Compare(filePath, fileName, true) != 0) && m_centralDetached.Remove(hash))
            {
                m_centralDetached.Add(hash, filePath);
            }

            // EnsureImportedDoc creates the vault document when it is missing and, for a new one,
            // first pulls vault properties into Revit before the saved content is pushed.
            using (ComObject<AMLinkDocument> linkDoc = EnsureImportedDoc(savedDoc, isNew))
            {
                if (linkDoc.IsNull)
                {
                    return;
                }

                bool save = UpdateSavedDocument(savedDoc, linkDoc);

                linkDoc.RawType.ApplayChangesToDbase(save);
            }
        }

        /// <summary>
        /// Drops the detached-path entry and, unless NoUploadOnClose is set, performs any deferred
        /// upload, saving the document first when it has unsaved changes. It clears the cached
        /// current-document attributes when this is the last document with an active view.
        /// </summary>
        public void OnBeforeDocumentClose(Document closingDoc)
        {
            if (closingDoc != null)
            {
                m_centralDetached.Remove(closingDoc.GetHashCode());
                // MakeUnmanaged returning true means a deferred upload was recorded for this
                // document.
                if (m_uploadLogBook.MakeUnmanaged(closingDoc) && !NoUploadOnClose)
                {
                    using (ComObject<AMLinkDocument> linkDoc = GetLinkDocument(closingDoc))
                    {
                        if (closingDoc.IsModified)
                        {
                            closingDoc.Save();
                        }

                        SyncContent(linkDoc, true);
                    }
                }
                if (!string.IsNullOrWhiteSpace(m_currentDocAttrs.m_docPath))
                {
                    int openDocCnt = 0;
                    foreach (Document doc in closingDoc.Application.Documents)
                    {
                        if (doc.ActiveView != null)
                        {
                            ++openDocCnt;
                        }
                    }

                    // The closing document is still counted, so 1 or less means no other document
                    // with a view remains. Two open project windows give 2 and keep the cache.
                    if (openDocCnt <= 1)
                    {
                        m_currentDocAttrs.SetToNoDocument();
                    }
                }
            }
        }

        /// <summary>
        /// Called before a synchronize: remembers saveLocal for OnUpdateToCentral and tries to make
        /// the central's link document writable. Returns true when the central is not in the vault,
        /// so the synchronize is not blocked; otherwise returns whether MakeLinkDocWritable got
        /// write access.
        /// </summary>
        public bool OnSyncDocumentToCentral(Document syncedDoc, bool saveLocal = false)
        {
            bool writable = false;
            m_SaveLocal = saveLocal;
            string centralFile = GetWorksharingCentralFileName(syncedDoc);

            using (ComObject<AMLinkDocument> linkDoc = GetLinkDocument(centralFile))
            {
                bool commitChanges = true;
                if (linkDoc.IsNull)
                {
                    return true;
                }

                // commitChanges starts as true, so MakeLinkDocWritable commits its own changes.
                writable = MakeLinkDocWritable(linkDoc, ref commitChanges);
            }

            return writable;
        }

        /// <summary>
        /// Snapshots the export folder before Revit writes files; skipped for ExportToHybridDWF's
        /// own export.
        /// </summary>
        public void OnBeforeDocumentsExport(string exportPath, Document revitDoc)
        {
            if (m_ownExport)
            {
                return;
            }

            // When exporting to hybrid DWF files both should have its source document imported, otherwise
            // unpredictable situation can happen.
            m_importExported.DirectoryBefore(exportPath, m_ICWorkSpace);
        }

        /// <summary>
        /// Imports every file that appeared in the export folder and uploads its content. When the
        /// INI ReferencesFor list names this format, it adds Exported references from the source
        /// document to those files. It then handles the prefix temp file, starts the sync helper
        /// for DWG exports and clears the export snapshot.
        /// </summary>
        public void OnAfterDocumentsExport(string exportPath, ImportExportFileFormat exportType, Document revitDoc)
        {
            // Only DWG exports collect quoted paths for the sync helper; for other formats the
            // builder stays null and the helper is not started.
            StringBuilder syncRefsData = exportType == ImportExportFileFormat.DWG ? new StringBuilder() : null;

            if (m_ownExport)
            {
                return;
            }

            // When DirectoryAfter returns false nothing is imported, but the prefix and cleanup
            // steps below still run.
            if (m_importExported.DirectoryAfter(exportPath))
            {
                using (ComObject<AMLinkDocument> linkDoc = GetLinkDocument(revitDoc))
                {
                    // If the this Revit doc is not imported to AM then opened for "read only" purpose
                    // then there is nothing to do...
                    if (!linkDoc.IsNull)
                    {
                        long runner = 0;
                        long insCount = 0;
                        // The array is sized to the snapshot count and filled through
                        // GetFirst/GetNext; the runner values they return are not used here.
                        Array exportPaths = Array.CreateInstance(typeof(string), m_importExported.Count);
                        IAMLinkWorkSpace21 workSpaceExt = m_ICWorkSpace.RawType as IAMLinkWorkSpace21;

                        // Prepares array of names to be imported
                        for (string path = m_importExported.GetFirst(out runner); path != null; path = m_importExported.GetNext(out runner))
                        {
                            exportPaths.SetValue(path, insCount++);
                        }
                        using (ComObject<AMLinkDocumentCollection> linkDocColl =
                            new ComObject<AMLinkDocumentCollection>(
                                workSpaceExt.ImportAMLinkDocuments(exportPaths, null, null, true)))
                        {
                            // docCount covers every returned entry. Entries that are not
                            // AMLinkDocument become null wrappers and are skipped in both loops
                            // below.
                            int docCount = linkDocColl.RawType.Count;
                            bool docPropsUpdated = false;
                            for (int iter = 0; iter < docCount; ++iter)
                            {
                                using (ComObject<AMLinkDocument> importedDoc =
                                    new ComObject<AMLinkDocument>(
                                        linkDocColl.RawType[iter] as AMLinkDocument))
                                {
                                    if (importedDoc.IsNull)
                                    {
                                        continue;
                                    }
                                    // Only the first non-null imported document gets this call.
                                    // The assignment inside the argument sets docPropsUpdated to
                                    // true and passes true in the same step.
                                    if (!docPropsUpdated)
                                    {
                                        // Do dummy property update operation to let the interface
                                        // to apply properties from vault INI.
                                        importedDoc.RawType.ApplayChangesToDbase(docPropsUpdated = true);
                                    }
                                    SyncContent(importedDoc, true);
                                }
                            }

                            // Only add references if the specific file type of export
                            // requires it...
                            if (NeedRefsForFileFormat(linkDoc, exportType))
                            {
                                // Existing Exported references are read from the database and
                                // extended, so earlier exported references stay in the collection
                                // passed to UpdateRefsInDbase.
                                using (RefTypeList activeRTList = new RefTypeList(m_ICWorkSpace, RefTypeCode.Exported))
                                using (ComObject<AMLinkReferenceCollection> newRefColl =
                                     new ComObject<AMLinkReferenceCollection>(
                                        linkDoc.RawType.GetReferencesFromDbase(activeRTList.RawType, false)))
                                {
                                    for (int iter = 0; iter < docCount; ++iter)
                                    {
                                        using (ComObject<AMLinkDocument> importedDoc =
                                            new ComObject<AMLinkDocument>(
                                                linkDocColl.RawType[iter] as AMLinkDocument))
                                        {
                                            if (importedDoc.IsNull)
                                            {
                                                continue;
                                            }

                                            string linkedPath = importedDoc.RawType.FileLocation;

                                            using (ComObject<IAMLinkReference> newLinkRef =
                                               new ComObject<IAMLinkReference>(
                                                    m_ICWorkSpace.RawType.CreateAMLinkObject(
                                                        amlinkObjectType.amlinkObjectReference) as IAMLinkReference))
                                            {
                                                // Each new reference gets the Exported type, points
                                                // at the imported document and is displayed by file
                                                // name only.
                                                newLinkRef.RawType.RefType = activeRTList.GetRefType(RefTypeCode.Exported);
                                                newLinkRef.RawType.Target = importedDoc.RawType;
                                                newLinkRef.RawType.DisplayName = System.IO.Path.GetFileName(linkedPath);
                                                newRefColl.RawType.Add(newLinkRef.RawType);
                                            }
                                            // Paths are appended as space-prefixed quoted
                                            // arguments, for example ' "C:\out\a.dwg"', so a path
                                            // with spaces stays one argument.
                                            if (syncRefsData != null)
                                            {
                                                syncRefsData.Append(String.Format(" \"{0}\"", linkedPath));
                                            }
                                        }
                                    }
                                    // One specific HRESULT from UpdateRefsInDbase is treated as a
                                    // document that cannot take the update. The pending changes
                                    // are applied with false, a working copy is requested and the
                                    // update is repeated once. If no working copy can be created,
                                    // the user sees a message. Any other error propagates.
                                    bool updated = true;
                                    try
                                    {
                                        linkDoc.RawType.UpdateRefsInDbase(newRefColl.RawType, activeRTList.RawType);
                                    }
                                    catch (Exception ex)
                                    {
                                        if (Marshal.GetHRForException(ex) == unchecked((int)0x8004104D))
                                        {
                                            updated = false;
                                        }
                                        else
                                        {
                                            throw;
                                        }
                                    }
                                    // Applied with the outcome of the first attempt, before any
                                    // working copy is requested.
                                    linkDoc.RawType.ApplayChangesToDbase(updated);
                                    if (!updated)
                                    {
                                        if (linkDoc.RawType.CreateWorkingCopy())
                                        {
                                            linkDoc.RawType.UpdateRefsInDbase(newRefColl.RawType, activeRTList.RawType);
                                            linkDoc.RawType.ApplayChangesToDbase(true);
                                        }
                                        else
                                        {
                                            MessageBox.Show(
                                                ICRevitResources.STR_ErrMsg_NoRefUpdateOnReadOnly,
                                                ICRevitResources.STR_Common_CompanyName,
                                                MessageBoxButtons.OK,
                                                MessageBoxIcon.Hand);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // PrefixName comes from the export list. When its link document has no size in the
            // vault and the local file is missing or empty, the workflow is revoked and applied,
            // which keeps the cached temp file from being removed.
            if (!string.IsNullOrEmpty(m_importExported.PrefixName))
            {
                using (ComObject<AMLinkDocument> linkDoc = GetLinkDocument(m_importExported.PrefixName))
                {
                    if (!linkDoc.IsNull)
                    {
                        using (ComObject<AMLinkDocAttributes> linkDocAttrs =
                            new ComObject<AMLinkDocAttributes>(
                                linkDoc.RawType.get_DocumentAttributes(
                                    amlinkDocAttributesType.amlinkDocAttrInterfaceService)))
                        {
                            // Protects against the cached temp file removal if the exported file
                            // is not yet imported to the vault. Allow removal of the initial prefix temp file
                            if (linkDocAttrs.RawType.DocSize <= 0
                                && !(File.Exists(m_importExported.PrefixName)
                                    && (new FileInfo(m_importExported.PrefixName)).Length > 0))
                            {
                                // Removal has been revoked.  It's Workflow's responsibility.
                                (linkDoc.RawType as IAMLinkDocument11).RevokeWorkflow();

                                // This operation will revoke the initial document workflow stamps
                                // and initiate activity tracking via stamps.
                                linkDoc.RawType.ApplayChangesToDbase(true);
                            }
                        }
                    }
                }
            }

            // Run "BCLinkSync.exe syncrefs <Exported Refs>" that will likely
            // remove the cache subsequently
            if (syncRefsData != null && syncRefsData.Length > 0)
            {
                try
                {
                    // The helper is looked up next to this assembly; when that directory cannot be
                    // found, the bare module name is used.
                    string exePath = GetBCLinkSyncModulePath("BCLinkSync.exe");
                    string mutexName = "\"\"";
                    // The arguments become 10000, the literal two-quote name, the command list and
                    // then the quoted paths, for example: 10000 "" SyncRefsFromFile,CleanUpRefTree
                    // "C:\out\a.dwg".
                    syncRefsData.Insert(0, String.Format("{0} {1} {2}", 10000, mutexName, m_cmdNameSyncRefs));
                    ProcessStartInfo procInfo = new ProcessStartInfo(exePath, syncRefsData.ToString());
                    // A named manual-reset event, with the same name as the second argument,
                    // exists while the process starts. The helper is not waited for, and disposing
                    // the Process object does not stop it.
                    using (EventWaitHandle processLocker = new EventWaitHandle(false, EventResetMode.ManualReset, mutexName))
                    using (Process proc = new Process())
                    {
                        proc.StartInfo = procInfo;
                        proc.Start();
                    }
                }
                catch (Exception ex)
                {
                    // Start failures are shown to the user and do not stop the snapshot cleanup
                    // below.
                    MessageBox.Show(
                                        ex.Message,
                                        ICRevitResources.STR_Common_CompanyName,
                                        MessageBoxButtons.OK,
                                        MessageBoxIcon.Hand);
                }
            }
            // Runs after every export this handler did not start itself, so the next export begins
            // with an empty snapshot.
            m_importExported.DirectoryClear();
        }

        /// <summary>
        /// True only when the active document is workshared, is not the file being opened, and has
        /// a central path equal to openPath ignoring case. Example: an active local "C:\l\a.rvt"
        /// with central "S:\c.rvt" and openPath "s:\c.rvt" gives true.
        /// </summary>
        public bool IsOpenedForUpdateFromCentral(Document activeDoc, string openPath)
        {
            if (activeDoc == null)
                return false;

            if (string.Compare(activeDoc.PathName, openPath, true) == 0)
                return false;

            if (!activeDoc.IsWorkshared)
                return false;

            if (0 != string.Compare(GetWorksharingCentralFileName(activeDoc), openPath, true))
                return false;

            return true;
        }

        /// <summary>
        /// Shows the progress as complete before opening the modal property dialog, and returns the
        /// dialog's result.
        /// </summary>
        public bool RunPropertyDialog(ComObject<AMLinkDocument> linkDoc)
        {
            m_Progress.SetValue(0);

            m_Progress.RunValue(100);
            return linkDoc.RawType.EditAMPropertiesDlg();
        }

        /// <summary>
        /// Opens the assembly-structure or where-used dialog; any other type does nothing. A COM
        /// E_ABORT is swallowed. Other COM errors are rethrown after the catch as a new
        /// COMException with the same message, code and source.
        /// </summary>
        public void RunLinkCommonDialog(ComObject<AMLinkDocument> linkDoc, LinkCommonDialogType dialogType)
        {
            Exception bubbleUp = null;

            m_Progress.SetValue(0);

            m_Progress.RunValue(100);
            try
            {
                if (dialogType == LinkCommonDialogType.AssemblyStructure)
                    (linkDoc.RawType as IAMLinkDocument12).RunCommonDialog(
                            amlinkComDlgType.amlinkDlgTypeDmsStructure);
                else if (dialogType == LinkCommonDialogType.WhereUsed)
                    (linkDoc.RawType as IAMLinkDocument12).RunCommonDialog(
                            amlinkComDlgType.amlinkDlgTypeDmsWhereUsed);
            }
            catch (COMException comEx)
            {
                if (comEx.ErrorCode != E_ABORT)
                {
                    bubbleUp = new COMException(comEx.Message, comEx.ErrorCode);
                    bubbleUp.Source = comEx.Source;
                }
            }

            if (bubbleUp != null)
                throw bubbleUp;
        }

        /// <summary>
        /// Moves cached content only for versioned files; other file modes return false and leave
        /// the cache alone. toRepository selects the inflated cache state, otherwise the read-only
        /// state. The method returns toRepository, so callers OR it into their save flag.
        /// </summary>
        public bool SyncContent(ComObject<AMLinkDocument> linkDoc, bool toRepository)
        {
            IAMLinkDocument8 cacheIO = linkDoc.RawType as IAMLinkDocument8;
            if (m_ICWorkSpace.RawType.get_FileMode(linkDoc.RawType) != amlinkFileMode.amlinkFileVersioned)
            {
                return false;
            }
            if (toRepository)
            {
                cacheIO.SyncCache(amlinkCacheStatusType.amlinkCacheStateInflated, false);
            }
            else
            {
                cacheIO.SyncCache(amlinkCacheStatusType.amlinkCacheStateReadOnly, false);
            }
            return toRepository;
        }

        // Synchronizes the properties by mapping Revit internal properties
        // with the vault one accordingly to the mapping provided in the vault INI file
        public bool SyncProperties(Document revitDoc, ComObject<AMLinkDocument> linkDoc, PropActionDir syncDir)
        {
            // Order matters. The INI path is resolved first and throws ICRevitError when the vault
            // has no non-empty INI. Editability is then checked for ToFile. Next,
            // SyncMultiProperties strips the per-sheet entries from the map, and only then are the
            // remaining entries applied.
            m_Progress.SetValue(0);
            string iniFilePath = LocateRevitIniFile(linkDoc);
            amlinkUpdateDir objectUpdateDir = amlinkUpdateDir.amlinkUpdateNone;

            if (syncDir == PropActionDir.FromFile)
            {
                objectUpdateDir = amlinkUpdateDir.amlinkUpdateFromProperties;
            }
            else if (syncDir == PropActionDir.ToFile)
            {
                objectUpdateDir = amlinkUpdateDir.amlinkUpdateToProperties;
            }
            // NoDir, or any other value, is rejected here.
            if (objectUpdateDir == amlinkUpdateDir.amlinkUpdateNone)
            {
                throw new ICRevitError(ICRevitResources.STR_ErrMsg_UnspecifiedError);
            }
            if (objectUpdateDir == amlinkUpdateDir.amlinkUpdateToProperties)
            {
                // ToFile writes vault values into Revit. The link document must be editable, and
                // its pending changes are committed before the property map is read.
                if ((linkDoc.RawType as IAMLinkDocument5).get_CanEdit(true))
                {
                    linkDoc.RawType.ApplayChangesToDbase(true);
                }
                else
                {
                    throw new ICRevitError(ICRevitResources.STR_ErrMsg_CurDocIsReadOnly);
                }
            }

            bool updated = false;
            using (ComObject<AMLinkObjectCollection> propMapObj =
                new ComObject<AMLinkObjectCollection>(
                    m_ICWorkSpace.RawType.ReadPropertyMapFromFile(iniFilePath, "PropertyMap")))
            {
                // A missing key gives null, and a blank value also turns date formatting off
                // later.
                string formatDateTime = GetProfileString(iniFilePath, "Settings", "DateTimeFormat");
                if (formatDateTime != null)
                {
                    formatDateTime = formatDateTime.Trim();
                }

                // Must run before ApplayRevitProps and UpdateProperties, so that the map no longer
                // holds the per-sheet entries.
                SyncMultiProperties(revitDoc, linkDoc.RawType, propMapObj.RawType, syncDir);
                m_Progress.RunValue(25);

                if (objectUpdateDir == amlinkUpdateDir.amlinkUpdateFromProperties)
                {
                    // Before sap from Revit to AM we need to refresh the object properties
                    // from the DB
                    if (!string.IsNullOrWhiteSpace(formatDateTime))
                    {
                        // With a date format, vault values are read first, so each map entry
                        // carries its vault type. ApplayRevitProps checks that type to decide
                        // whether to parse Revit text as DateTime.
                        if (!(linkDoc.RawType is IAMLinkDocument20))
                        {
                            linkDoc.RawType.UpdateProperties(propMapObj.RawType, amlinkUpdateDir.amlinkUpdateToProperties);
                        }
                        else
                        {
                            (linkDoc.RawType as IAMLinkDocument20).UpdatePropertiesEx(
                                propMapObj.RawType, amlinkUpdateDir.amlinkUpdateToProperties, true);
                        }
                    }
                    ApplayRevitProps(revitDoc, propMapObj, PropActionDir.FromFile, formatDateTime);
                }

                m_Progress.RunValue(50);
                // FromFile writes the Revit-filled map to the vault; ToFile fills the map from the
                // vault for the step below.
                linkDoc.RawType.UpdateProperties(propMapObj.RawType, objectUpdateDir);
                m_Progress.RunValue(75);

                if (objectUpdateDir == amlinkUpdateDir.amlinkUpdateToProperties)
                {
                    ApplayRevitProps(revitDoc, propMapObj, PropActionDir.ToFile, formatDateTime);
                }
                else
                {
                    // Only the FromFile direction reports a change; ToFile returns false.
                    updated = true;
                }

                m_Progress.RunValue(100);
            }
            return updated;
        }

        /// <summary>
        /// Rebuilds the synced reference types of a link document from Revit's external file
        /// references. Valid references of recognized types whose targets are in the vault become
        /// references of the matching type; all others are skipped. A local copy of a workshared
        /// model also gets a Central reference when the central is a different vault document.
        /// Returns false only for a null link document.
        /// </summary>
        public bool SyncReferencesToDatabase(Document revitDoc, ComObject<AMLinkDocument> linkDoc)
        {
            if (linkDoc.IsNull)
            {
                return false;
            }

            using (ComObject<AMLinkReferenceCollection> linkRefColl =
                    new ComObject<AMLinkReferenceCollection>(
                        m_ICWorkSpace.RawType.CreateAMLinkObject(
                            amlinkObjectType.amlinkObjectReferenceColl) as AMLinkReferenceCollection))
            using (RefTypeList activeRTList =
                    new RefTypeList(m_ICWorkSpace, RefTypeCode.Cat_Synced))
            {
                foreach (ElementId refId in ExternalFileUtils.GetAllExternalFileReferences(revitDoc))
                {
                    ExternalFileReference extFileRef = ExternalFileUtils.GetExternalFileReference(revitDoc, refId);
                    ExternalFileReferenceType refType = extFileRef.ExternalFileReferenceType;
                    string refPath = ModelPathUtils.ConvertModelPathToUserVisiblePath(extFileRef.GetAbsolutePath());
                    RefTypeCode refRegCode = RefTypeCode.General;

                    // Invalid references are skipped entirely rather than given the General type.
                    if (ExternalFileReference.IsValidExternalFileReference(extFileRef))
                    {
                        if (refType == ExternalFileReferenceType.RevitLink)
                        {
                            refRegCode = RefTypeCode.Model;
                        }
                        else if (refType == ExternalFileReferenceType.CADLink)
                        {
                            refRegCode = RefTypeCode.CAD;
                        }
                        else if (refType == ExternalFileReferenceType.DWFMarkup)
                        {
                            refRegCode = RefTypeCode.DWF;
                        }
                        else if (refType == ExternalFileReferenceType.KeynoteTable)
                        {
                            refRegCode = RefTypeCode.Keynote;
                        }
                        else if (refType == ExternalFileReferenceType.Decal)
                        {
                            refRegCode = RefTypeCode.Decal;
                        }
                        else
                        {
                            continue;
                        }

                        using (ComObject<AMLinkDocument> refedLinkDoc = GetLinkDocument(refPath))
                        using (ComObject<IAMLinkReference> newLinkRef =
                            new ComObject<IAMLinkReference>(
                                m_ICWorkSpace.RawType.CreateAMLinkObject(
                                    amlinkObjectType.amlinkObjectReference) as IAMLinkReference))
                        {
                            // Targets that are not imported to the vault produce no reference.
                            if (refedLinkDoc.IsNull)
                            {
                                continue;
                            }
                            newLinkRef.RawType.RefType = activeRTList.GetRefType(refRegCode);
                            newLinkRef.RawType.Target = refedLinkDoc.RawType;
                            newLinkRef.RawType.DisplayName = System.IO.Path.GetFileName(refPath);
                            linkRefColl.RawType.Add(newLinkRef.RawType);
                        }
                    }
                }

                if (revitDoc.IsWorkshared)
                {
                    string centralFile = GetWorksharingCentralFileName(revitDoc);
                    // Skipped for the central model itself; for a local copy, the central becomes
                    // a reference target.
                    if (string.Compare(revitDoc.PathName, centralFile, true) != 0)
                    {
                        using (ComObject<AMLinkDocument> refedLinkDoc = GetLinkDocument(centralFile))
                        using (ComObject<IAMLinkReference> newLinkRef =
                            new ComObject<IAMLinkReference>(
                                m_ICWorkSpace.RawType.CreateAMLinkObject(
                                    amlinkObjectType.amlinkObjectReference) as IAMLinkReference))
                        {
                            // The next block shall not be invoked in the sequential workflow
                            // for resolving (most common) refernce to central files...
                            if (!refedLinkDoc.IsNull
                                && String.Compare(linkDoc.RawType.DocumentAddress.DocumentID,
                                    refedLinkDoc.RawType.DocumentAddress.DocumentID, true) != 0)
                            {
                                newLinkRef.RawType.RefType = activeRTList.GetRefType(RefTypeCode.Central);
                                newLinkRef.RawType.Target = refedLinkDoc.RawType;
                                newLinkRef.RawType.DisplayName = System.IO.Path.GetFileName(centralFile);
                                linkRefColl.RawType.Add(newLinkRef.RawType);
                            }
                        }
                    }
                }
                // Replaces references only within the Cat_Synced types, so references of other
                // types stay as they are.
                linkDoc.RawType.UpdateRefsInDbase(linkRefColl.RawType, activeRTList.RawType);
            }
            return true;
        }

        /// <summary>
        /// Returns the existing link document or creates one from the path. isNew is set to true on
        /// creation and never cleared, so a caller's true value survives.
        /// </summary>
        public ComObject<AMLinkDocument> EnsureImportedPath(string docPath, ref bool isNew)
        {
            // Ensure that Revit document is imported to the AMLink.
            ComObject<AMLinkDocument> linkDoc = GetLinkDocument(docPath);
            if (linkDoc.IsNull)
            {
                linkDoc.Attach(m_ICWorkSpace.RawType.CreateAMLinkDocFromPathEx(docPath, "", true));
                isNew = true;
            }
            return linkDoc;
        }

        /// <summary>
        /// isNew is a copy here and becomes true when EnsureImportedPath creates the document. Only
        /// then are vault property values pushed into Revit, so an existing document is not synced
        /// twice.
        /// </summary>
        public ComObject<AMLinkDocument> EnsureImportedDoc(Document revitDoc, bool isNew)
        {
            string revitPath = revitDoc.PathName;
            ComObject<AMLinkDocument> linkDoc = EnsureImportedPath(revitPath, ref isNew);

            if (!linkDoc.IsNull)
            {
                // This condition protects against the possible extra properties sync done
                // later when the document has been already created.
                if (isNew)
                {
                    SyncProperties(revitDoc, linkDoc, PropActionDir.ToFile);
                }
            }
            return linkDoc;
        }

        // Creates a local copy for central(sync option #2) that have no local copies
        public void CreateLocalCopyForCentral(Document revitDoc, UIApplication revitUIApp)
        {
            // Lets the user pick a central model, opens it, saves it as a new local file, chooses
            // which user worksets to open and opens the local file with that configuration.
            // Progress moves through the stages 10, 20, 50, 80 and 100, each spread over a
            // sub-range.
            bool selectCentral = true;
            Document centralDoc = null;
            string centralPath = null;
            m_Progress.SetValue(10);
            if (!selectCentral)
            {
                string centralFile = GetWorksharingCentralFileName(revitDoc);
                if (string.IsNullOrWhiteSpace(centralFile))
                {
                    selectCentral = true;
                }
                else if (string.Compare(centralFile, revitDoc.PathName, true) != 0)
                {
                    selectCentral = true;
                }
                else
                {
                    centralDoc = revitDoc;
                    centralPath = revitDoc.PathName;
                }
            }
            if (!selectCentral)
            {
                DialogResult dlgRslt = MessageBox.Show(
                    ICRevitResources.STR_Message_LocalCopySource,
                    ICRevitResources.STR_Common_CompanyName,
                    MessageBoxButtons.YesNoCancel,
                    MessageBoxIcon.Question);

                if (dlgRslt != DialogResult.Yes)
                {
                    if (dlgRslt == DialogResult.No)
                    {
                        selectCentral = true;
                    }
                    else
                    {
                        m_Progress.RunValue(100);
                        return;
                    }
                }
            }

            Autodesk.Revit.ApplicationServices.Application revitApp = revitUIApp.Application;
            string errMsg = null;

            // Repeats until the user picks a file that is not the current document and has no open
            // local copies of it. Cancelling the dialog ends the method, and a null revitDoc
            // accepts the first choice.
            while (selectCentral)
            {
                OpenFileDialog openDlg = new OpenFileDialog();
                openDlg.Title = ICRevitResources.STR_Title_SelectCentral;
                openDlg.Filter = "Revit Project Files (*.rvt)|*.rvt";
                if (DialogResult.OK == openDlg.ShowDialog())
                {
                    centralPath = openDlg.FileName;
                    centralDoc = null;
                }
                else
                {
                    m_Progress.RunValue(100);
                    return;
                }

                if (revitDoc == null)
                {
                    break;
                }

                if (string.Compare(revitDoc.PathName, centralPath, true) == 0)
                {
                    MessageBox.Show(
                        ICRevitResources.STR_Message_SelectOtherCentral,
                        ICRevitResources.STR_Common_CompanyName,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Hand);
                }
                else if (!CentralHasConflicts(revitApp, centralPath))
                {
                    break;
                }
            }

            m_Progress.RunValue(20);
            m_Progress.SetRange(20, 15);
            // A file picked in the dialog has centralDoc set to null and is opened here; when
            // opening fails, the exception text is kept for the message below.
            if (centralDoc != null)
            {
                centralPath = null;
            }
            else
            {
                try
                {
                    centralDoc = revitApp.OpenDocumentFile(centralPath);
                }
                catch (Exception ex)
                {
                    errMsg = ex.Message;
                }
            }

            m_Progress.ResetRange();
            m_Progress.RunValue(50);
            m_Progress.SetRange(50, 15);

            if (centralDoc == null)
            {
                if (string.IsNullOrWhiteSpace(errMsg))
                {
                    errMsg = ICRevitResources.STR_Error_NoCentralFile;
                }

                MessageBox.Show(
                    errMsg,
                    ICRevitResources.STR_Common_CompanyName,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Hand);

                m_Progress.ResetRange();
                m_Progress.RunValue(100);
                return;
            }

            // When the opened file is the current document, centralPath is cleared so the file is
            // neither checked nor closed later.
            if (centralDoc.Equals(revitDoc))
            {
                centralPath = null;
            }

            // Check the sanity of selected link file.
            if (!string.IsNullOrWhiteSpace(centralPath))
            {
                // The chosen file must report itself as its own central model; otherwise it is
                // closed and the method stops.
                string linkedCentral = GetWorksharingCentralFileName(centralDoc);

                if (string.IsNullOrWhiteSpace(linkedCentral) || string.Compare(linkedCentral, centralPath, true) != 0)
                {
                    if (!string.IsNullOrWhiteSpace(centralPath))
                    {
                        centralDoc.Close();
                    }

                    MessageBox.Show(
                        ICRevitResources.STR_Error_IsNotCentral,
                        ICRevitResources.STR_Common_CompanyName,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Hand);
                    m_Progress.ResetRange();
                    m_Progress.RunValue(100);
                    return;
                }
            }

            // Save link document to the specified location
            SaveFileDialog fileDlg = new SaveFileDialog();
            fileDlg.Title = ICRevitResources.STR_Title_SaveLocal;
            fileDlg.Filter = "Revit Project Files (*.rvt)|*.rvt";
            string localPath = null;

            // Loops until a file name that does not exist yet is chosen. Cancelling leaves
            // localPath null, and then no local file is saved or opened.
            while (string.IsNullOrWhiteSpace(localPath))
            {
                if (DialogResult.OK != fileDlg.ShowDialog())
                {
                    break;
                }
                if (System.IO.File.Exists(fileDlg.FileName))
                {
                    MessageBox.Show(
                        ICRevitResources.STR_Message_SelectNewLocal,
                        ICRevitResources.STR_Common_CompanyName,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Exclamation);
                }
                else
                {
                    if (string.IsNullOrWhiteSpace(fileDlg.FileName))
                    {
                        break;
                    }
                    localPath = fileDlg.FileName;
                }
            }

            if (!string.IsNullOrWhiteSpace(localPath))
            {
                // SaveAs writes the opened central model to the new local path.
                centralDoc.SaveAs(localPath);
            }

            m_Progress.ResetRange();
            m_Progress.RunValue(80);
            m_Progress.SetRange(80, 10);

            // Only user worksets are considered; each is sorted into the open list or the close
            // list.
            WorksetConfiguration worksetCfg = new WorksetConfiguration();
            FilteredWorksetCollector fwsc = new FilteredWorksetCollector(centralDoc);
            fwsc.OfKind(WorksetKind.UserWorkset);
            IList<Workset> wsList = fwsc.ToWorksets();

            ICRevitWorksetsRange worksetRng = new ICRevitWorksetsRange();

            // The local file has been created!
            if (!string.IsNullOrWhiteSpace(localPath) && !string.IsNullOrWhiteSpace(centralPath))
            {
                // The range dialog is shown only when a new local file was saved from a separately
                // opened central; otherwise the dialog's default range is used.
                worksetRng.ShowDialog();
            }

            WorksetRange wsRange = worksetRng.GetWorksetConfig();
            ICRevitOpenWorksets openWs = new ICRevitOpenWorksets();

            if (wsRange == WorksetRange.Specify)
            {
                foreach (Workset ws in wsList)
                {
                    openWs.AddWorkset(ws.Name, ws.IsOpen);
                }
                // When the user cancels the per-workset dialog, the lists fall back to each
                // workset's current open state.
                if (wsList.Count > 0 && openWs.ShowDialog() != DialogResult.OK)
                {
                    wsRange = WorksetRange.LastViewed;
                }
            }

            IList<WorksetId> openList = new List<WorksetId>();
            IList<WorksetId> closeList = new List<WorksetId>();

            // All opens every workset, Editable opens the editable ones, LastViewed keeps the
            // current open state and Specify uses the dialog choices. Any other range closes them
            // all.
            foreach (Workset ws in wsList)
            {
                bool toOpen = false;

                if (wsRange == WorksetRange.All)
                {
                    toOpen = true;
                }
                else if (wsRange == WorksetRange.Editable)
                {
                    toOpen = ws.IsEditable;
                }
                else if (wsRange == WorksetRange.LastViewed)
                {
                    toOpen = ws.IsOpen;
                }
                else if (wsRange == WorksetRange.Specify)
                {
                    toOpen = openWs.GetWorksetOpen(ws.Name);
                }

                if (toOpen == false)
                {
                    closeList.Add(ws.Id);
                }
                else
                {
                    openList.Add(ws.Id);
                }
            }

            worksetCfg.Open(openList);
            worksetCfg.Close(closeList);

            // The central is closed only when this method opened it, which is when centralPath is
            // still set.
            if (!string.IsNullOrWhiteSpace(centralPath))
            {
                centralDoc.Close();
            }

            // localPath is null after a cancelled save dialog, so nothing is opened.
            if (localPath != null)
            {
                ModelPath newPath = ModelPathUtils.ConvertUserVisiblePathToModelPath(localPath);
                OpenOptions opOpt = new OpenOptions();
                opOpt.SetOpenWorksetsConfiguration(worksetCfg);

                revitUIApp.OpenAndActivateDocument(newPath, opOpt, false);
            }

            m_Progress.ResetRange();
            m_Progress.RunValue(100);
        }

        /// <summary>
        /// Exports the active view to a DWF next to the file and attaches it as a hybrid part. The
        /// link document must have hybrid part extensions and be editable, and an existing DWF
        /// document in the vault must be editable as well; each failure throws ICRevitError.
        /// Returns true or throws.
        /// </summary>
        public bool ExportToHybridDWF(Document revitDoc, ComObject<AMLinkDocument> linkDoc)
        {
            m_Progress.SetValue(0);

            if (linkDoc.RawType.HybridPartsExtentions == null)
            {
                throw new ICRevitError(ICRevitResources.STR_ErrMsg_CurDocIsNotHybrid);
            }

            m_Progress.RunValue(15);

            if ((linkDoc.RawType as IAMLinkDocument5).get_CanEdit(true) == false)
            {
                throw new ICRevitError(ICRevitResources.STR_ErrMsg_CurDocIsReadOnly);
            }

            using (ComObject<AMLinkDocument> hbLinkDoc =
                new ComObject<AMLinkDocument>())
            {
                string hbPath = linkDoc.RawType.FileLocation;
                // The DWF name is the full file location plus .dwf, so C:\p\a.rvt becomes
                // C:\p\a.rvt.dwf.
                hbPath += ".dwf";
                try
                {
                    hbLinkDoc.Attach(m_ICWorkSpace.RawType.GetAMLinkDocFromPath(hbPath)); // Opens in read-write mode
                }
                catch (Exception)
                {
                    hbLinkDoc.Attach(null);
                }

                m_Progress.RunValue(30);

                if (!hbLinkDoc.IsNull &&
                    (hbLinkDoc.RawType as IAMLinkDocument5).get_CanEdit(true) == false)
                {
                    throw new ICRevitError(ICRevitResources.STR_ErrMsg_UnspecifiedError);
                }

                // Actual DWF creation
                string folderPath = Path.GetDirectoryName(hbPath);
                string fileName = Path.GetFileName(hbPath);
                ViewSet viewSet = new ViewSet();
                viewSet.Insert(revitDoc.ActiveView);
                DWFExportOptions dwfOpts = new DWFExportOptions();
                Transaction cmdTransaction = new Transaction(revitDoc, ICRevitResources.STR_UndoName_ExportToDWF);
                // Captured before the export because hbLinkDoc is reattached below. It decides
                // both how the DWF document is obtained and how the hybrid part is attached.
                bool hbLinkDocNull = hbLinkDoc.IsNull;
                bool exportSucceeded = true;

                try
                {

                    // Suppresses OnBeforeDocumentsExport and OnAfterDocumentsExport for this
                    // export; the finally block resets it.
                    m_ownExport = true;

                    cmdTransaction.Start();

                    if (!revitDoc.Export(folderPath, fileName, viewSet, dwfOpts))
                    {
                        throw new ICRevitError(ICRevitResources.STR_ErrMsg_UnspecifiedError);
                    }
                }
                catch
                {
                    exportSucceeded = false;
                    throw;
                }
                finally
                {
                    // The transaction is committed after a successful export and rolled back when
                    // the export threw or returned false.
                    if (exportSucceeded)
                    {
                        cmdTransaction.Commit();
                    }
                    else
                    {
                        cmdTransaction.RollBack();
                    }

                    m_ownExport = false;
                }

                m_Progress.RunValue(70);

                if (hbLinkDocNull)
                {
                    // while targert hasn't been imported yet...
                    linkDoc.RawType.ApplayChangesToDbase(true);
                    // For a new DWF, the source document's pending changes are applied first. In
                    // as-is file mode the file is looked up; in other modes a generic document is
                    // created from it.
                    if (m_ICWorkSpace.RawType.get_FileMode(linkDoc.RawType) == amlinkFileMode.amlinkFileAsIs)
                    {
                        hbLinkDoc.Attach(m_ICWorkSpace.RawType.GetAMLinkDocFromPath(hbPath)); // Opens in read-write mode
                    }
                    else
                    {
                        hbLinkDoc.Attach(m_ICWorkSpace.RawType.CreateAMLinkDocFromPathEx2(hbPath, null, "GenericDocument", false));
                    }
                }

                m_Progress.RunValue(80);

                // When no DWF document exists at this point, the exported file is deleted before
                // throwing.
                if (hbLinkDoc.IsNull)
                {
                    File.Delete(hbPath);
                    throw new ICRevitError(ICRevitResources.STR_ErrMsg_UnspecifiedError);
                }

                // A newly created part is attached with false directly. An existing one is tried
                // with true first and attached with false only when that call returns false.
                if (hbLinkDocNull || !linkDoc.RawType.AttachHybridPart(hbLinkDoc.RawType, true))
                {
                    linkDoc.RawType.AttachHybridPart(hbLinkDoc.RawType, false);
                }

                m_Progress.RunValue(100);
            }
            return true;
        }

        // Manages the existing or active project upload operation
        public bool ManageProjectUpload(Document revitDoc, ComObject<AMLinkDocument> linkDoc, bool uploadProject = false)
        {
            // Without uploadProject, only reports whether a deferred upload is logged for the
            // document. With it, a logged upload is performed; errors are shown unless silent mode
            // is on, and the result still reports that an upload was pending.
            bool repeatUpload = false;
            if (!uploadProject)
            {
                repeatUpload = (m_uploadLogBook[revitDoc] != null);
            }
            else if (repeatUpload = m_uploadLogBook.MakeUnmanaged(revitDoc))
            {
                try
                {
                    m_Progress.SetValue(50);
                    SyncContent(linkDoc, true);
                    m_Progress.RunValue(100);
                }
                catch (Exception ex)
                {
                    if (!m_silentMode)
                    {
                        MessageBox.Show(
                            ex.Message,
                            ex.Source,
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Hand);
                    }
                }
            }
            return repeatUpload;
        }

        public void InspectFamilies(Document revitDoc)
        {
            m_Progress.SetValue(0);

            // Family inspection reports progress through m_Progress.RunValue, and each family
            // found is listed in a modal form.
            ICRevitFamilyInspector insp = new ICRevitFamilyInspector(revitDoc);
            Dictionary<string, FamilyData> famMap = insp.InspectFamilies(m_Progress.RunValue);
            ICRevitFamiliesForm famForm = new ICRevitFamiliesForm();
            Dictionary<string, FamilyData>.Enumerator iter = famMap.GetEnumerator();

            while (iter.MoveNext())
            {
                famForm.AddItem(
                    iter.Current.Key,
                    iter.Current.Value);
            }
            famForm.ShowDialog();
        }

        /// <summary>
        /// Tries to get write access to a link document. If it is already writable, it commits
        /// pending changes when commitChanges is true, otherwise just sets commitChanges to true,
        /// and returns true. If not, it applies the INI worksharing prompt options, requests a
        /// working copy, applies the same commitChanges rule with the result, and returns whether a
        /// copy was created.
        /// </summary>
        public bool MakeLinkDocWritable(ComObject<AMLinkDocument> linkDoc, ref bool commitChanges)
        {
            bool writable = (linkDoc.RawType as IAMLinkDocument5).get_CanEdit(true);
            bool created = false;

            if (!writable)
            {
                ReadIniOptions(linkDoc);
            }
            else if (!commitChanges)
            {
                commitChanges = true;
            }
            else
            {
                linkDoc.RawType.ApplayChangesToDbase(true);
            }

            if (writable)
            {
                return true;
            }

            if (!created)
            {
                created |= linkDoc.RawType.CreateWorkingCopy();
            }
            if (!commitChanges)
            {
                commitChanges = true;
            }
            else
            {
                linkDoc.RawType.ApplayChangesToDbase(created);
            }

            if (created)
            {
                using (ComObject<AMLinkDocAddress> sourceAdr =
                        new ComObject<AMLinkDocAddress>(
                            linkDoc.RawType.DocumentAddress))
                using (ComObject<AMLinkDocAttributes> sourceAttrs =
                        new ComObject<AMLinkDocAttributes>(
                            linkDoc.RawType.get_DocumentAttributes(
                                amlinkDocAttributesType.amlinkDocAttrInterface)))
                {
                }
            }
            return created;
        }

        /// <summary>
        /// Returns false and does nothing else; callers OR the result into their save flag.
        /// </summary>
        public bool ReleaseCentralDoc(ComObject<AMLinkDocument> linkDoc, bool fromList)
        {
            return false;
        }

        /// <summary>
        /// Removes, or with onlyCheck only detects, the worksharing side folders beside a document;
        /// for C:\p\Proj.rvt these are C:\p\Proj_backup, C:\p\Proj_log and C:\p\Revit_temp.
        /// Deletion errors are ignored. Returns true when any of the three existed; a null revitDoc
        /// gives false, as does a null linkDoc unless onlyCheck is set.
        /// </summary>
        public bool CleanupWorksharingTempBackup(Document revitDoc, ComObject<AMLinkDocument> linkDoc, bool onlyCheck = false)
        {
            bool existed = true;   

            if (revitDoc == null)
            {
                return false;
            }

            if (linkDoc == null && !onlyCheck)
            {
                return false;
            }

            // The following action to clean up the backup of central file in the client machine shall be
            // the additional benefit after adding these files to the client folder policy.
            string folderPath = Path.GetDirectoryName(revitDoc.PathName) + Path.DirectorySeparatorChar;
            string centralRoot = folderPath + Path.GetFileNameWithoutExtension(revitDoc.PathName);
            string retDir = centralRoot + "_backup";
            bool dirFound = Directory.Exists(retDir);

            if (dirFound && !onlyCheck)
            {
                try
                {
                    Directory.Delete(retDir, true);
                }
                catch { }
            }

            retDir = centralRoot + "_log";
            if (Directory.Exists(retDir))
            {
                if (!onlyCheck)
                {
                    try
                    {
                        Directory.Delete(retDir, true);
                    }
                    catch { }
                }
                dirFound |= existed;
            }

            retDir = folderPath + "Revit_temp";
            if (Directory.Exists(retDir))
            {
                if (!onlyCheck)
                {
                    try
                    {
                        Directory.Delete(retDir, true);
                    }
                    catch { }
                }
                dirFound |= existed;
            }

            return dirFound;
        }

        /// <summary>
        /// Returns the shared attribute object, refreshed only when the document path differs from
        /// the cached one ignoring case; a null document resets it. Callers get the same instance
        /// each time, so later calls change what they hold.
        /// </summary>
        public CurrentDocumentAttributes GetDocumentAttributes(Document revitDoc)
        {
            if (revitDoc == null)
            {
                m_currentDocAttrs.SetToNoDocument();
            }
            else
            {
                string docPath = GetDocPathName(revitDoc);
                if (string.Compare(m_currentDocAttrs.m_docPath, docPath, true) != 0)
                {
                    m_currentDocAttrs.m_docPath = docPath;

                    using (ComObject<AMLinkDocument> linkDoc = GetLinkDocument(m_currentDocAttrs.m_docPath))
                    {
                        // The assignment inside the condition sets the vault flag from the lookup,
                        // and hybrid status is read only for documents found in the vault.
                        if (m_currentDocAttrs.m_isMeridian = !linkDoc.IsNull)
                        {
                            m_currentDocAttrs.m_isHybrid = (linkDoc.RawType.HybridPartsExtentions != null);
                        }
                        else
                        {
                            m_currentDocAttrs.m_isHybrid = false;
                        }
                    }
                    m_currentDocAttrs.m_isShared = revitDoc.IsWorkshared;
                }
            }
            return m_currentDocAttrs;
        }

        /// <summary>
        /// For a detached workshared document whose PathName is only a file name, returns the full
        /// path recorded in m_centralDetached; otherwise returns PathName itself.
        /// </summary>
        private string GetDocPathName(Document revitDoc)
        {
            string docPath = revitDoc.PathName;
            string fileName = Path.GetFileName(docPath);
            int hash = revitDoc.GetHashCode();
            if (string.Compare(docPath, fileName, true) == 0 && m_centralDetached.ContainsKey(hash))
            {
                docPath = m_centralDetached[hash];
            }

            return docPath;
        }

        /// <summary>
        /// Before a file opens, rewrites its transmission data so links point at the targets of the
        /// vault's references. Each recognized valid link is matched by file name against the
        /// document's native vault references, and differing target locations become desired
        /// reference data. Changes are written only when the vault document is editable; otherwise
        /// the user may cancel. Returns true to cancel the open.
        /// </summary>
        private bool LocateReferences(string docPath)
        {
            bool cancelOpen = false;
            using (ComObject<AMLinkDocument> linkDoc = GetLinkDocument(docPath))
            {
                int affectFileCount = 0;
                int failFileCount = 0;

                if (!linkDoc.IsNull)
                {
                    using (RefTypeList activeRTList = new RefTypeList(m_ICWorkSpace, RefTypeCode.Cat_Native))
                    using (ComObject<AMLinkReferenceCollection> newRefColl =
                        new ComObject<AMLinkReferenceCollection>(
                            linkDoc.RawType.GetReferencesFromDbase(activeRTList.RawType, false)))
                    {
                        ModelPath modelPath = ModelPathUtils.ConvertUserVisiblePathToModelPath(docPath);
                        TransmissionData transData = TransmissionData.ReadTransmissionData(modelPath);
                        ICollection<ElementId> extRefCollIds = transData == null ? null : transData.GetAllExternalFileReferenceIds();

                        if (extRefCollIds != null)
                        {
                            foreach (ElementId refId in extRefCollIds)
                            {
                                ExternalFileReference extFileRef = transData.GetLastSavedReferenceData(refId);
                                ExternalFileReferenceType refType = extFileRef.ExternalFileReferenceType;

                                if (ExternalFileReference.IsValidExternalFileReference(extFileRef))
                                {
                                    if (refType == ExternalFileReferenceType.RevitLink
                                        || refType == ExternalFileReferenceType.CADLink
                                        || refType == ExternalFileReferenceType.DWFMarkup
                                        || refType == ExternalFileReferenceType.KeynoteTable
                                        || refType == ExternalFileReferenceType.Decal)
                                    {
                                        string refPath = ModelPathUtils.ConvertModelPathToUserVisiblePath(extFileRef.GetAbsolutePath());
                                        string refName = Path.GetFileName(refPath);

                                        if (!string.IsNullOrWhiteSpace(refName))
                                        {
                                            // Relative link paths are resolved against the
                                            // document's folder; links\b.dwg for C:\p\a.rvt
                                            // becomes C:\p\links\b.dwg.
                                            if (!Path.IsPathRooted(refPath))
                                            {
                                                refPath = new Uri(
                                                    new Uri(Path.GetDirectoryName(docPath) + new string(Path.DirectorySeparatorChar, 1),
                                                    UriKind.Absolute), refPath).LocalPath;
                                            }
                                            AMLinkReference linkRef = null;
                                            try
                                            {
                                                // A failed lookup is treated as no match.
                                                linkRef = newRefColl.RawType.GetByWildcardName(refName, false);
                                            }
                                            catch
                                            {
                                            }
                                            if (linkRef != null)
                                            {
                                                using (ComObject<AMLinkReference> refedLinkRef = new ComObject<AMLinkReference>(linkRef))
                                                {
                                                    string attachedPath = null;
                                                    ModelPath newReferencePath = null;

                                                    if (refedLinkRef.IsNull)
                                                    {
                                                        continue;
                                                    }
                                                    attachedPath = refedLinkRef.RawType.Target.FileLocation;

                                                    PathType pType = extFileRef.PathType;

                                                    // Links that already point at the vault target,
                                                    // ignoring case, are left unchanged.
                                                    if (string.Compare(refPath, attachedPath, true) == 0)
                                                    {
                                                        continue;
                                                    }
                                                    newReferencePath = ModelPathUtils.ConvertUserVisiblePathToModelPath(attachedPath);
                                                    // Keeps the original path type and whether the link
                                                    // was loaded.
                                                    transData.SetDesiredReferenceData(
                                                        refId, newReferencePath, pType,
                                                        extFileRef.GetLinkedFileStatus() == LinkedFileStatus.Loaded);
                                                    ++affectFileCount;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            // If the document is editable, vault changes are applied, the data is
                            // marked as transmitted and written back. If not, silent mode lets the
                            // open proceed; otherwise answering No cancels it.
                            if (affectFileCount > 0)
                            {
                                if ((linkDoc.RawType as IAMLinkDocument5).get_CanEdit(true))
                                {
                                    linkDoc.RawType.ApplayChangesToDbase(true);
                                    transData.IsTransmitted = true;
                                    TransmissionData.WriteTransmissionData(modelPath, transData);
                                }
                                else if (affectFileCount > failFileCount)
                                {
                                    if (SilentMode)
                                    {
                                        cancelOpen = false;
                                    }
                                    else
                                    {
                                        cancelOpen = (DialogResult.No
                                            == MessageBox.Show(
                                                ICRevitResources.STR_ErrMsg_CantResolveRefs,
                                                ICRevitResources.STR_Common_CompanyName,
                                                MessageBoxButtons.YesNo));
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return cancelOpen;
        }

        /// <summary>
        /// Finds the INI for the document's vault and requires it to exist with a non-zero length,
        /// throwing ICRevitError otherwise. The file is opened with ReadWrite sharing so it can be
        /// measured while others have it open.
        /// </summary>
        private string LocateRevitIniFile(ComObject<AMLinkDocument> linkDoc)
        {
            string iniFilePath = null;
            using (ComObject<AMLinkDocAddress> docAdrr = new ComObject<AMLinkDocAddress>(linkDoc.RawType.DocumentAddress))
            {
                string thisVault = docAdrr.RawType.VaultAddress;
                iniFilePath = m_ICWorkSpace.RawType.GetAMEnvironmentFile(thisVault, m_iniFileName);
                if (string.IsNullOrEmpty(iniFilePath))
                {
                    throw new ICRevitError(ICRevitResources.STR_ErrMsg_NoIniInVault);
                }
                FileStream fStream = File.Open(iniFilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                long fstreamLen = fStream.Length;
                fStream.Close();
                if (fstreamLen <= 0)
                {
                    throw new ICRevitError(ICRevitResources.STR_ErrMsg_NoIniInVault);
                }
            }
            return iniFilePath;
        }

        /// <summary>
        /// Reads one INI value, growing the buffer by 256 characters while the returned length
        /// shows truncation. The Win32 call returns size minus 1 for a cut value and size minus 2
        /// for cut section or key lists, hence retCfg. A 300-character value returns 255 at size
        /// 256, then 300 at 512, and the loop stops. A result of 0 gives null; otherwise nulls and
        /// spaces are trimmed.
        /// </summary>
        private string GetProfileString(string iniFile, string sectionName, string keyName)
        {
            int retCfg = sectionName != null && keyName != null ? 1 : 2;
            int bufLen = 256;
            int readLen = 0;
            char[] trimChars = new char[] { '\0', ' ' };
            string retStr = new string('\0', bufLen);
            while ((readLen = GetPrivateProfileString(sectionName, keyName, null, retStr, bufLen, iniFile)) >= bufLen - retCfg)
            {
                bufLen += 256;
                retStr = new string('\0', bufLen);
            };
            if (readLen == 0)
            {
                retStr = null;
            }
            else
            {
                retStr = retStr.Trim(trimChars);
            }
            return retStr;
        }

        // Does one property update operation
        private bool WriteLinkDocProperty(ComObject<AMLinkDocument> linkDoc, string propName, object propValue, string formatDateTime)
        {
            // Writes one vault property through a single-entry map allowed in both directions. For
            // a DateTime with a date format, the vault value is read first. If the vault holds
            // that property as a string, the date is stored as text in the format, such as
            // "yyyy-MM-dd"; otherwise the raw value is stored. Returns false only for a null link
            // document.
            if (linkDoc.IsNull)
            {
                return false;
            }

            using (ComObject<AMLinkObjectCollection> propMap =
                new ComObject<AMLinkObjectCollection>(
                    m_ICWorkSpace.RawType.CreateAMLinkObject(
                        amlinkObjectType.amlinkObjectPropertyCollection) as AMLinkObjectCollection))
            using (ComObject<AMLinkObject> objDef =
                new ComObject<AMLinkObject>(
                    m_ICWorkSpace.RawType.CreateAMLinkObject(
                        amlinkObjectType.amlinkObjectProperty)))
            {
                AMLinkProperty docProp = objDef.RawType as AMLinkProperty;

                docProp.AllowedUpdateDir = amlinkUpdateDir.amlinkUpdateBoth;
                docProp.AMName = propName;
                propMap.RawType.Add(objDef.RawType);

                if (propValue != null && propValue.GetType().Name.Equals("DateTime") && !string.IsNullOrWhiteSpace(formatDateTime))
                {
                    if (!(linkDoc.RawType is IAMLinkDocument20))
                    {
                        linkDoc.RawType.UpdateProperties(propMap.RawType, amlinkUpdateDir.amlinkUpdateToProperties);
                    }
                    else
                    {
                        (linkDoc.RawType as IAMLinkDocument20).UpdatePropertiesEx(
                            propMap.RawType, amlinkUpdateDir.amlinkUpdateToProperties, true);
                    }
                }

                // A property the read did not mark as changed, a null vault value or a non-string
                // vault value gets the raw value. A failed cast in the string case also falls back
                // to the raw value.
                if (!docProp.IsChanged)
                {
                    docProp.Value = propValue;
                }
                else if (docProp.Value == null)
                {
                    docProp.Value = propValue;
                }
                else if (!docProp.Value.GetType().Name.Equals("String"))
                {
                    docProp.Value = propValue;
                }
                else
                {
                    try
                    {
                        docProp.Value = ((System.DateTime)propValue).ToString(formatDateTime);
                    }
                    catch
                    {
                        docProp.Value = propValue;
                    }
                }

                linkDoc.RawType.UpdateProperties(propMap.RawType, amlinkUpdateDir.amlinkUpdateFromProperties);
            }
            return true;
        }

        /// <summary>
        /// Reads a key from the vault INI and returns null when it is missing. asInt32 converts
        /// with Convert.ToInt32, which throws on non-numeric text: "2" gives 2, while "two" throws.
        /// </summary>
        private object ReadVaultIniKeyValue(ComObject<AMLinkDocument> linkDoc, string sectionName, string keyName, VaultKeyValueAsType asType)
        {
            string iniFilePath = LocateRevitIniFile(linkDoc);
            object retVal = GetProfileString(iniFilePath, sectionName, keyName);

            if (retVal != null)
            {
                string retStr = retVal as string;
                retStr = retStr.Trim();

                if (asType == VaultKeyValueAsType.asInt32)
                {
                    retVal = Convert.ToInt32(retStr);
                }
                else if (asType == VaultKeyValueAsType.asString)
                {
                    retVal = retStr;
                }
            }
            return retVal;
        }

        // Checks the input condition from "ImportExport/ReferencesFor" configuration setting
        private bool NeedRefsForFileFormat(ComObject<AMLinkDocument> linkDoc, ImportExportFileFormat fileFormat)
        {
            // True when the comma-separated ReferencesFor value names the format, comparing
            // trimmed tokens without case. For example, "DWG, DWF" matches
            // ImportExportFileFormat.DWG through its ToString name. A null link document or an
            // empty setting gives false.
            if (linkDoc.IsNull)
            {
                return false;
            }

            string settingValue = ReadVaultIniKeyValue(linkDoc, "ImportExport", "ReferencesFor", VaultKeyValueAsType.asString) as string;
            if (string.IsNullOrEmpty(settingValue))
            {
                return false;
            }
            settingValue = settingValue.Trim();

            string[] tokens = settingValue.Split(',');
            string exportType = fileFormat.ToString();

            if (tokens == null) return false;
            if (string.IsNullOrEmpty(exportType)) return false;

            foreach (string token in tokens)
            {
                if (!string.IsNullOrEmpty(token))
                {
                    if (string.Compare(token.Trim(), exportType, true) == 0)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the module path. With inProgramDir it uses a ProgramPath value from the machine
        /// registry; otherwise it uses the directory of this assembly. An empty directory yields
        /// just moduleName; otherwise the two are combined.
        /// </summary>
        private string GetBCLinkSyncModulePath(string moduleName, bool inProgramDir = false)
        {
            string exePath = null;
            if (inProgramDir)
            {
                RegistryKey masterReg = Registry.LocalMachine;
                if (masterReg != null)
                {
                    try
                    {
                        RegistryKey icKey = masterReg.OpenSubKey(@"SOFTWARE\Teldavio\AutoManager Meridian");
                        if (icKey != null)
                        {
                            exePath = icKey.GetValue("ProgramPath").ToString();
                            icKey.Close();
                        }
                    }
                    finally
                    {
                        masterReg.Close();
                    }
                }
            }
            else
            {
                exePath = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            }

            if (string.IsNullOrEmpty(exePath))
            {
                exePath = moduleName;
            }
            else if (!string.IsNullOrEmpty(moduleName))
            {
                exePath = System.IO.Path.Combine(exePath, moduleName);
            }

            return exePath;
        }

        // Read INI file options from environment specific configuration file
        private void ReadIniOptions(ComObject<AMLinkDocument> linkDoc)
        {
            // Sets workspace prompt features from the [Worksharing] INI keys before write access
            // is requested; two features are first forced to 0. HideCentralIsReadOnly is clamped
            // to 0 or 1, HideCentralGetWriteAccess to 0 through 2 (5 gives 2), and
            // UseUnderChangeToSynchronizeCentral to 0 or 1. A missing key gives 0.
            object propValue = 0;
            object propSet = null;

            m_ICWorkSpace.RawType.set_FeatureValue(amlinkFeature.amlinkFeatureCacheAccessErrorHideAlways, 0);
            m_ICWorkSpace.RawType.set_FeatureValue(amlinkFeature.amlinkFeatureUnderchangeWorkflow, 0);

            // Property for 'Central is Read-Only' message box
            propSet = ReadVaultIniKeyValue(linkDoc, "Worksharing", "HideCentralIsReadOnly", VaultKeyValueAsType.asInt32);
            if (propSet != null)
            {
                if ((int)propSet <= 0)
                {
                    propValue = 0;
                }
                else if ((int)propSet >= 1)
                {
                    propValue = 1;
                }
            }
            m_ICWorkSpace.RawType.set_FeatureValue(amlinkFeature.amlinkFeatureCacheAccessErrorHide, propValue);

            // Property for 'Get write access to Central' message box
            propSet = ReadVaultIniKeyValue(linkDoc, "Worksharing", "HideCentralGetWriteAccess", VaultKeyValueAsType.asInt32);
            if (propSet == null)
            {
                propValue = 0;
            }
            else if ((int)propSet <= 0)
            {
                propValue = 0;
            }
            else if ((int)propSet == 1)
            {
                propValue = 1;
            }
            else if ((int)propSet >= 2)
            {
                propValue = 2;
            }
            m_ICWorkSpace.RawType.set_FeatureValue(amlinkFeature.amlinkFeatureWriteAccessErrorHide, propValue);

            propSet = ReadVaultIniKeyValue(linkDoc, "Worksharing", "UseUnderChangeToSynchronizeCentral", VaultKeyValueAsType.asInt32);
            if (propSet == null)
            {
                propValue = 0;
            }
            else if ((int)propSet <= 0)
            {
                propValue = 0;
            }
            else if ((int)propSet >= 1)
            {
                propValue = 1;
            }
            m_ICWorkSpace.RawType.set_FeatureValue(amlinkFeature.amlinkFeatureUnderchangeSyncCentral, propValue);

        }

        /// <summary>
        /// Returns the central model's user-visible path, or null for documents that are not
        /// workshared or have no central path.
        /// </summary>
        private string GetWorksharingCentralFileName(Document revitDoc)
        {
            ModelPath centralPath = null;

            if (revitDoc.IsWorkshared)
            {
                centralPath = revitDoc.GetWorksharingCentralModelPath();
            }

            if (centralPath == null)
            {
                return null;
            }
            return ModelPathUtils.ConvertModelPathToUserVisiblePath(centralPath);
        }

        /// <summary>
        /// The INI [Worksharing] key names the vault property to write, for example
        /// SynchronizedWithCentralDate=SomeProperty. A missing or empty key skips the write and
        /// returns false. The [Settings] DateTimeFormat decides how DateTime values are stored.
        /// </summary>
        private bool UpdateWorksharingProperty(ComObject<AMLinkDocument> linkDoc, string keyName, object newValue)
        {
            string propName = ReadVaultIniKeyValue(linkDoc, "Worksharing", keyName, VaultKeyValueAsType.asString) as string;
            string formatDateTime = ReadVaultIniKeyValue(linkDoc, "Settings", "DateTimeFormat", VaultKeyValueAsType.asString) as string;
            if (formatDateTime != null)
            {
                formatDateTime = formatDateTime.Trim();
            }

            if (string.IsNullOrEmpty(propName))
            {
                return false;
            }

            return WriteLinkDocProperty(linkDoc, propName, newValue, formatDateTime);
        }

        /// <summary>
        /// Joins workset names with the separator, giving for example "A,B"; editableOnly keeps
        /// only the editable ones. A null document or one that is not workshared gives an empty
        /// string.
        /// </summary>
        private string GetWorksetsList(Document revitDoc, char separator, bool editableOnly)
        {
            string retStr = "";

            if (revitDoc == null) return retStr;
            if (!revitDoc.IsWorkshared) return retStr;

            FilteredWorksetIterator wsiter = (new FilteredWorksetCollector(revitDoc)).GetWorksetIterator();
            while (wsiter.MoveNext())
            {
                Workset workset = wsiter.GetCurrent();
                if (!editableOnly || workset.IsEditable)
                {
                    if (!string.IsNullOrEmpty(retStr))
                    {
                        retStr += separator;
                    }
                    retStr += workset.Name;
                }
            }
            return retStr;
        }

        /// <summary>
        /// Reads a core-services attribute of the document and returns it only when it is a bool;
        /// any other value, or a missing attribute, gives false.
        /// </summary>
        private bool IsMTBSupportEnabled(AMLinkDocument linkDoc)
        {
            bool isEnabled = false;
            if (linkDoc != null)
            {
                using (ComObject<IAMLinkDocAttributes1> docAttrsST =
                    new ComObject<IAMLinkDocAttributes1>(
                        linkDoc.get_DocumentAttributes(
                            amlinkDocAttributesType.amlinkDocAttrCoreServicesOther) as IAMLinkDocAttributes1))
                {
                    object isEnabledObj = null;

                    if ((!docAttrsST.IsNull) && (isEnabledObj = docAttrsST.RawType.get_DocumentAttribute(
                        amlinkDocAttributesType.amlinkDocAttrCoreServicesOther)) != null
                        && isEnabledObj is bool)
                    {
                        isEnabled = (bool)isEnabledObj;
                    }
                }
            }
            return isEnabled;
        }

        // Sync the columns with multi-transaction interface property table
        private void SyncMultiProperties(
            Document revitDoc,
            AMLinkDocument linkDoc,
            IAMLinkObjectCollection propMap,
            PropActionDir eApplayDir)
        {
            // Collects property map entries whose AppName starts with "Multiple Sheets." into
            // per-sheet column definitions and removes them from the map. FromFile writes a table
            // of Revit sheet values into the document stream; ToFile reads the table back into
            // sheet parameters in one transaction. Nothing beyond the removal happens without
            // read-write workspace access and the per-sheet feature enabled on the document.
            List<MultiPropertyDef> mSetList = new List<MultiPropertyDef>();
            // Walks backwards so that Remove(iter) never shifts an entry that has not been visited
            // yet.
            for (int iter = propMap.Count - 1; iter >= 0; --iter)
            {
                using (ComObject<IAMLinkProperty2> propDef = new ComObject<IAMLinkProperty2>(propMap[iter] as IAMLinkProperty2))
                {
                    string appName = propDef.RawType.AppName;
                    char[] spliter = { '.' };
                    int ndx = appName.IndexOfAny(spliter);
                    if (ndx < 0)
                    {
                        continue;
                    }
                    string owner = appName.Substring(0, ndx);
                    string appProp = appName.Substring(ndx + 1);
                    if (string.Compare(owner, m_mtbMultiPropSet, true) != 0)
                    {
                        continue;
                    }
                    // Removed before validation, so even unusable per-sheet entries never reach
                    // ApplayRevitProps.
                    propMap.Remove(iter);
                    if (string.IsNullOrWhiteSpace(appProp))
                    {
                        continue;
                    }
                    if (propDef.RawType.AllowedUpdateDir == amlinkUpdateDir.amlinkUpdateNone)
                    {
                        continue;
                    }

                    string amName = propDef.RawType.AMName;
                    string amSet = null;
                    string amProp = null;

                    bcpsPropertyDirection udDir = bcpsPropertyDirection.bcpsPropDirectionNone;

                    // An AMName of "Set.Prop" gives the table set and column. Without a dot, the
                    // whole name is the set and the column defaults to the Revit parameter name,
                    // so "Multiple Sheets.Drawn By" with AMName "Sheets" gives column "Drawn By".
                    if ((ndx = amName.IndexOfAny(spliter)) < 0)
                    {
                        amSet = amName;
                    }
                    else
                    {
                        amSet = amName.Substring(0, ndx);
                        amProp = amName.Substring(ndx + 1);
                    }

                    if (string.IsNullOrWhiteSpace(amSet))
                    {
                        continue;
                    }
                    if (string.IsNullOrWhiteSpace(amProp))
                    {
                        amProp = appProp;
                    }

                    // ToProperties becomes FromDB and FromProperties becomes ToDB.
                    // amlinkUpdateBoth keeps None, which both directions below treat as read and
                    // write.
                    if (propDef.RawType.AllowedUpdateDir == amlinkUpdateDir.amlinkUpdateToProperties)
                    {
                        udDir = bcpsPropertyDirection.bcpsPropDirectionFromDB;
                    }
                    else if (propDef.RawType.AllowedUpdateDir == amlinkUpdateDir.amlinkUpdateFromProperties)
                    {
                        udDir = bcpsPropertyDirection.bcpsPropDirectionToDB;
                    }

                    // Display order -1 and not hidden for mapped columns; only the two fixed
                    // columns added below get an order and are hidden.
                    mSetList.Add(MultiPropertyDef.CreateInstance(appProp, amSet, amProp, udDir, -1 /* no display order */, false));
                }
            }

            // No proper property mapping has been found, nothing to do (normally)
            if (mSetList.Count <= 0)
            {
                return;
            }

            // If the current interface has no "EDIT" rights we are not intersted in further sych
            if (m_ICWorkSpace.RawType.AccessMode != amlinkAccessMode.amlinkAccessReadWrite
                && m_ICWorkSpace.RawType.AccessMode != amlinkAccessMode.amlinkAccessReadWriteSpecial)
            {
                return;
            }

            // If the current document is not Marked as Meridan Enabled we are not intersted in further sych too
            if (!IsMTBSupportEnabled(linkDoc))
            {
                return;
            }

            // If all mapped data is in format... continue  with further machanics
            mSetList.Add(MultiPropertyDef.CreateInstance(m_mtbBlockAppName, m_mtbBlockTblName, m_mtbBlockTblName, bcpsPropertyDirection.bcpsPropDirectionToDB, 1, true));
            mSetList.Add(MultiPropertyDef.CreateInstance(m_mtbSheetAppName, m_mtbSheetTblName, m_mtbSheetAppName, bcpsPropertyDirection.bcpsPropDirectionToDB, 0, true));
            // The list was built backwards, so reversing restores the map order and puts the two
            // fixed hidden ToDB columns first: sheet number, then block name.
            mSetList.Reverse(); // Restore the initial order of properties in iter

            using (ComObject<IBCPropertyStorage> bcPropSt = new ComObject<IBCPropertyStorage>(new CBCPropStorageClass()))
            {
                IBCPropertyStorage propStorage = bcPropSt.RawType;

                // FromFile builds one row per non-placeholder sheet, keyed by sheet number.
                if (eApplayDir == PropActionDir.FromFile)
                {
                    using (ComObject<CBCPSTable> tblWrap = new ComObject<CBCPSTable>(propStorage.CreateBCPSObject(bcpsObjectType.bcpsObjectTable) as CBCPSTable))
                    using (ComObject<CBCPSColumnDefCollection> colsWrap = new ComObject<CBCPSColumnDefCollection>(propStorage.CreateBCPSObject(bcpsObjectType.bcpsObjectColumnDefCollection) as CBCPSColumnDefCollection))
                    using (ComObject<CBCPSRowCollection> rowsWrap = new ComObject<CBCPSRowCollection>(propStorage.CreateBCPSObject(bcpsObjectType.bcpsObjectRowCollection) as CBCPSRowCollection))
                    {
                        CBCPSColumnDefCollection cols = colsWrap.RawType;
                        CBCPSRowCollection rows = rowsWrap.RawType;
                        CBCPSTable table = tblWrap.RawType;

                        foreach (MultiPropertyDef propDef in mSetList)
                        {
                            using (ComObject<CBCPSColumnDef> cDef = new ComObject<CBCPSColumnDef>(propStorage.CreateBCPSObject(bcpsObjectType.bcpsObjectColumnDef) as CBCPSColumnDef))
                            {
                                CBCPSColumnDef tDef = cDef.RawType;

                                tDef.Direction = propDef.UpdateDir;
                                tDef.DispName = propDef.DispName;
                                tDef.Hidden = propDef.Hidden;
                                tDef.Name = propDef.TblName;
                                tDef.Order = propDef.Order;
                                tDef.PropType = bcpsPropertyType.bcpsPropUnknown;
                                cols.AddItem(tDef);
                            }
                        }

                        FilteredElementCollector sheetFec = new FilteredElementCollector(revitDoc);
                        sheetFec.OfClass(typeof(ViewSheet));
                        IEnumerator sheetIt;

                        sheetIt = sheetFec.GetEnumerator();
                        sheetIt.Reset();
                        while (sheetIt.MoveNext())
                        {
                            ViewSheet vSheet = sheetIt.Current as ViewSheet;
                            if (!vSheet.IsPlaceholder)
                            {
                                using (ComObject<CBCPSRow> rWrap = new ComObject<CBCPSRow>(propStorage.CreateBCPSObject(bcpsObjectType.bcpsObjectRow) as CBCPSRow))
                                {
                                    CBCPSRow aRow = rWrap.RawType;

                                    string rowID = vSheet.SheetNumber;
                                    aRow.RowID = rowID;

                                    foreach (MultiPropertyDef propDef in mSetList)
                                    {
                                        string revValue = null;
                                        // FromDB columns get a cell without a value. Other columns
                                        // take the sheet number, the name of the title block
                                        // instance whose Sheet Number parameter matches, or the
                                        // first non-blank string value of the sheet parameter.
                                        if (propDef.UpdateDir != bcpsPropertyDirection.bcpsPropDirectionFromDB)
                                        {
                                            if (string.Compare(propDef.AppName, m_mtbSheetAppName, true) == 0)
                                            {
                                                revValue = rowID;
                                            }
                                            else if (string.Compare(propDef.AppName, m_mtbBlockAppName, true) == 0)
                                            {
                                                // Title blocks are scanned again for each sheet and
                                                // column, comparing their Sheet Number without case.
                                                FilteredElementCollector famInstFec = new FilteredElementCollector(revitDoc);
                                                famInstFec.OfCategory(BuiltInCategory.OST_TitleBlocks);
                                                famInstFec.OfClass(typeof(FamilyInstance));
                                                IEnumerator famInstIT;

                                                famInstIT = famInstFec.GetEnumerator();
                                                famInstIT.Reset();
                                                while (famInstIT.MoveNext())
                                                {
                                                    FamilyInstance famInst = famInstIT.Current as FamilyInstance;

                                                    if (famInst != null)
                                                    {
                                                        IList<Parameter> sheetNumberParams = ParmsExtractor.GetFromElement(famInst, m_mtbSheetAppName);
                                                        if (sheetNumberParams != null)
                                                        {
                                                            string famRowID = null;
                                                            foreach (Parameter param in sheetNumberParams)
                                                            {
                                                                if (!string.IsNullOrWhiteSpace(famRowID = param.AsString()))
                                                                {
                                                                    break;
                                                                }
                                                            }
                                                            if (!string.IsNullOrWhiteSpace(famRowID))
                                                            {
                                                                if (string.Compare(famRowID, rowID, true) == 0)
                                                                {
                                                                    revValue = famInst.Name;
                                                                    break;
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                IList<Parameter> sheetParams = ParmsExtractor.GetFromElement(vSheet, propDef.AppName);
                                                if (sheetParams != null)
                                                {
                                                    foreach (Parameter param in sheetParams)
                                                    {
                                                        if (!string.IsNullOrWhiteSpace(revValue = param.AsString()))
                                                        {
                                                            break;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        using (ComObject<CBCPSProperty> cProp = new ComObject<CBCPSProperty>(propStorage.CreateBCPSObject(bcpsObjectType.bcpsObjectProperty) as CBCPSProperty))
                                        {
                                            CBCPSProperty aCell = cProp.RawType;

                                            // Cells are bound to their column by table name.
                                            aCell.ColumnDef = cols.get_ColumnDef(propDef.TblName);
                                            if (revValue != null)
                                            {
                                                aCell.Value = revValue;
                                            }

                                            aRow.AddItem(aCell);
                                        }
                                    }
                                    rows.AddItem(aRow);
                                }
                            }
                        }

                        table.Application = m_mtbApplication;
                        table.ColumnDefs = cols;
                        table.Rows = rows;

                        // If the listener cancels, the method returns without writing; the stream
                        // is released in finally either way.
                        object streamRef = (linkDoc as IAMLinkDocument9).GetStreamByName(m_mtbStreamName, true, false);
                        if (streamRef != null)
                        {
                            try
                            {
                                if (OnUpdateMTBProperties(linkDoc, table, true))
                                {
                                    return;
                                }
                                propStorage.WriteProperties(streamRef, table, 0);
                            }
                            finally
                            {
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(streamRef);
                            }
                        }
                    }

                    return;
                }

                // ToFile leaves Revit unchanged when the stream is missing, the lookup throws, or
                // the table is tagged with another application.
                if (eApplayDir == PropActionDir.ToFile)
                {
                    IAMLinkDocument9 linkDoc9 = linkDoc as IAMLinkDocument9;

                    object streamRef = null;
                    try
                    {
                        streamRef = linkDoc9.GetStreamByName(m_mtbStreamName, false, true);
                    }
                    catch
                    {
                    }

                    if (streamRef != null)
                    {
                        try
                        {
                            using (ComObject<CBCPSTable> tblWrap = new ComObject<CBCPSTable>(propStorage.ReadProperties(streamRef)))
                            {
                                if (tblWrap.IsNull)
                                {
                                    return;
                                }
                                // The comparison is exact, so a difference in case rejects the
                                // table.
                                if (string.Compare(tblWrap.RawType.Application, m_mtbApplication) != 0)
                                {
                                    return;
                                }

                                if (OnUpdateMTBProperties(linkDoc, tblWrap.RawType, false))
                                {
                                    return;
                                }

                                CBCPSTable propTable = tblWrap.RawType;

                                Transaction tblPropXferTrans =
                                    new Transaction(
                                        revitDoc,
                                        ICRevitResources.STR_UndoName_PropsToFile);

                                int propCount = 0;
                                tblPropXferTrans.Start();

                                FilteredElementCollector vSheetFec = new FilteredElementCollector(revitDoc);
                                vSheetFec.OfClass(typeof(ViewSheet));
                                IEnumerator vSheetIT;

                                vSheetIT = vSheetFec.GetEnumerator();
                                vSheetIT.Reset();
                                while (vSheetIT.MoveNext())
                                {
                                    ViewSheet vSheet = vSheetIT.Current as ViewSheet;
                                    string rowID = vSheet.SheetNumber;

                                    // Every sheet, placeholders included, is looked up by sheet
                                    // number. For non-ToDB columns with a table cell, its text, or
                                    // an empty string for null, is written into every writable
                                    // matching parameter.
                                    foreach (MultiPropertyDef propDef in mSetList)
                                    {
                                        if (propDef.UpdateDir != bcpsPropertyDirection.bcpsPropDirectionToDB)
                                        {
                                            using (ComObject<CBCPSProperty> cProp = new ComObject<CBCPSProperty>(propTable.get_Property(rowID, propDef.TblName)))
                                            {
                                                IList<Parameter> vParams = null;
                                                if (!cProp.IsNull)
                                                {
                                                    vParams = ParmsExtractor.GetFromElement(vSheet, propDef.AppName);
                                                }

                                                if (vParams == null)
                                                {
                                                    continue;
                                                }

                                                foreach (Parameter param in vParams)
                                                {
                                                    if (!param.IsReadOnly)
                                                    {
                                                        if (cProp.RawType.Value == null)
                                                        {
                                                            param.Set("");
                                                        }
                                                        else
                                                        {
                                                            param.Set(cProp.RawType.Value.ToString());
                                                        }
                                                        ++propCount;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                // Commits only when at least one parameter was set.
                                if (propCount > 0)
                                {
                                    tblPropXferTrans.Commit();
                                }
                                else
                                {
                                    tblPropXferTrans.RollBack();
                                }
                            }
                        }
                        finally
                        {
                            System.Runtime.InteropServices.Marshal.ReleaseComObject(streamRef);
                        }
                    }
                }
            }
        }

        // Applies ALL or bundle of Revit properties (Project Info + TB instances + View sheets)
        private void ApplayRevitProps(
            Document revitDoc,
            ComObject<AMLinkObjectCollection> mapObj,
            PropActionDir eApplayDir,
            string formatDateTime)
        {
            // Copies values between the property map and Revit parameters. AppName is
            // "Owner.Prop", where the owner is "Project Information" or "Category:Filter" with
            // category Titleblock (selected by instance name) or ViewSheet (selected by sheet
            // number), for example "ViewSheet:A101.Approved By". FromFile fills map values from
            // Revit. ToFile sets writable Revit parameters in a transaction that commits only when
            // something was set.
            if (eApplayDir == PropActionDir.NoDir)
            {
                throw new ICRevitError(ICRevitResources.STR_ErrMsg_UnspecifiedError);
            }

            IAMLinkPropertyCollection iPropMap = mapObj.RawType as IAMLinkPropertyCollection;
            Transaction cmdTransaction = null;
            int propCount = iPropMap.Count;
            int affectCount = 0;

            if (eApplayDir == PropActionDir.ToFile)
            {
                cmdTransaction = new Transaction(
                        revitDoc,
                        ICRevitResources.STR_UndoName_PropsToFile);
                cmdTransaction.Start();
            }

            Element projInfoElem = null;
            IEnumerator famInstIT = null;
            IEnumerator vSheetIT = null;
            CultureInfo curCulture = System.Threading.Thread.CurrentThread.CurrentCulture;

            for (int iter = 0; iter < propCount; ++iter)
            {
                using (ComObject<IAMLinkProperty2> propDef = new ComObject<IAMLinkProperty2>(iPropMap[iter] as IAMLinkProperty2))
                {
                    amlinkUpdateDir updateDir = propDef.RawType.AllowedUpdateDir;
                    if (updateDir == amlinkUpdateDir.amlinkUpdateNone)
                    {
                        continue;
                    }

                    // Entries restricted to one direction are skipped in the other;
                    // amlinkUpdateBoth passes in both.
                    if ((updateDir == amlinkUpdateDir.amlinkUpdateToProperties)
                        && (eApplayDir == PropActionDir.FromFile))
                    {
                        continue;
                    }

                    if ((updateDir == amlinkUpdateDir.amlinkUpdateFromProperties)
                        && (eApplayDir == PropActionDir.ToFile))
                    {
                        continue;
                    }

                    // For ToFile, invalid or null entries are skipped, and a null value becomes an
                    // empty string so the ToString calls below have a value.
                    if (eApplayDir == PropActionDir.ToFile)
                    {
                        if (!propDef.RawType.IsValid)
                        {
                            continue;
                        }
                        if (propDef.RawType.IsNull)
                        {
                            continue;
                        }
                        if (propDef.RawType.Value == null)
                        {
                            propDef.RawType.Value = "";
                        }
                    }

                    string appName = propDef.RawType.AppName;
                    char[] spliter = { '.' };
                    int ndx = appName.IndexOfAny(spliter);

                    if (ndx < 0)
                    {
                        continue;
                    }

                    string owner = appName.Substring(0, ndx);
                    string appProp = appName.Substring(ndx + 1);

                    string[] catSpec = owner.Split(':');
                    string cat = null;
                    string fam = null;

                    // "Cat:Fam" needs both parts, and with one part blank the entry is skipped.
                    // With both blank, or with no colon, cat stays empty and only an owner of
                    // exactly "Project Information" (ignoring case) is accepted.
                    if (catSpec.Length >= 2)
                    {
                        cat = catSpec[0].Trim();
                        fam = catSpec[1].Trim();
                        bool isCatEmpty = string.IsNullOrEmpty(cat);
                        bool isFamEmpty = string.IsNullOrEmpty(fam);
                        if (!(isCatEmpty && isFamEmpty))
                        {
                            if (isCatEmpty || isFamEmpty)
                            {
                                continue;
                            }
                        }
                    }

                    IList<Parameter> destParams = null;

                    if (string.IsNullOrEmpty(cat))
                    {
                        if (string.Compare(owner, "Project Information", true) != 0)
                        {
                            continue;
                        }
                        if (projInfoElem == null)
                        {
                            projInfoElem = revitDoc.ProjectInformation;
                        }

                        destParams = ParmsExtractor.GetFromElement(projInfoElem, appProp);
                    }
                    else if (string.Compare(cat, "Titleblock", true) == 0)
                    {
                        // The collector's enumerator is created once and reused by later entries
                        // of the same kind.
                        if (famInstIT == null)
                        {
                            FilteredElementCollector famInstFec = new FilteredElementCollector(revitDoc);
                            famInstFec.OfCategory(BuiltInCategory.OST_TitleBlocks);
                            famInstFec.OfClass(typeof(FamilyInstance));
                            famInstIT = famInstFec.GetEnumerator();
                        }
                        destParams = ParmsExtractor.GetFromEnumerator(famInstIT, delegate (Object tbl) { return (tbl as FamilyInstance).Name; }, fam, appProp);
                    }
                    else if (string.Compare(cat, "ViewSheet", true) == 0)
                    {
                        if (vSheetIT == null)
                        {
                            FilteredElementCollector vSheetFec = new FilteredElementCollector(revitDoc);
                            vSheetFec.OfClass(typeof(ViewSheet));
                            vSheetIT = vSheetFec.GetEnumerator();
                        }
                        destParams = ParmsExtractor.GetFromEnumerator(vSheetIT, delegate (Object vs) { return (vs as ViewSheet).SheetNumber; }, fam, appProp);
                    }
                    else
                    {
                        continue;
                    }

                    if (destParams != null)
                    {
                        foreach (Parameter revitProperty in destParams)
                        {
                            if (eApplayDir == PropActionDir.FromFile)
                            {
                                // FromFile: when the vault value is a DateTime and a date format
                                // is set, the Revit text is parsed exactly in the current culture,
                                // keeping the string when parsing fails. With several matching
                                // parameters, the last one's value wins.
                                object vaultValue = propDef.RawType.Value;
                                DateTime valueProcessed = DateTime.MinValue;
                                if (string.IsNullOrWhiteSpace(formatDateTime) || vaultValue == null)
                                {
                                    vaultValue = revitProperty.AsString();
                                }
                                else if (!vaultValue.GetType().Name.Equals("DateTime"))
                                {
                                    vaultValue = revitProperty.AsString();
                                }
                                else
                                {
                                    if (DateTime.TryParseExact(revitProperty.AsString(), formatDateTime, curCulture, DateTimeStyles.None, out valueProcessed))
                                    {
                                        vaultValue = valueProcessed;
                                    }
                                    else
                                    {
                                        vaultValue = revitProperty.AsString();
                                    }
                                }
                                propDef.RawType.Value = vaultValue;
                            }
                            else if (eApplayDir == PropActionDir.ToFile)
                            {
                                if (revitProperty.IsReadOnly)
                                {
                                    continue;
                                }
                                // ToFile: DateTime values are formatted with the date format when
                                // one is set; other values use ToString.
                                object vaultValue = propDef.RawType.Value;
                                string revitValue = null;
                                if (string.IsNullOrWhiteSpace(formatDateTime))
                                {
                                    revitValue = vaultValue.ToString();
                                }
                                else if (vaultValue.GetType().Name.Equals("DateTime"))
                                {
                                    try
                                    {
                                        revitValue = ((DateTime)vaultValue).ToString(formatDateTime);
                                    }
                                    catch
                                    {
                                        revitValue = vaultValue.ToString();
                                    }
                                }
                                else
                                {
                                    revitValue = vaultValue.ToString();
                                }
                                revitProperty.Set(revitValue);
                                ++affectCount;
                            }
                            else
                            {
                                throw new ICRevitError(ICRevitResources.STR_ErrMsg_UnspecifiedError);
                            }
                        }
                        continue;
                    }
                }
            }

            if (cmdTransaction != null)
            {
                if (affectCount > 0)
                {
                    cmdTransaction.Commit();
                }
                else
                {
                    cmdTransaction.RollBack();
                }
            }
        }

        /// <summary>
        /// Lets a document that implements IAMLinkDocument18 inspect the table before a write or
        /// after a read. Returns true, meaning skip the write or the Revit update, when the
        /// listener throws E_ABORT or E_FAILCURRENT. Other COM errors are ignored and give false.
        /// </summary>
        private bool OnUpdateMTBProperties(AMLinkDocument linkDoc, CBCPSTable propTable, bool beforeWrite)
        {
            bool retVal = false;
            IAMLinkDocument18 mergeListener = linkDoc as IAMLinkDocument18;

            if (mergeListener != null)
            {
                try
                {
                    if (beforeWrite)
                    {
                        mergeListener.OnBeforeWriteMTBProperties(propTable);
                    }
                    else
                    {
                        mergeListener.OnAfterReadMTBProperties(propTable);
                    }
                }
                catch (COMException comEx)
                {
                    if (comEx.ErrorCode == E_ABORT)
                    {
                        retVal = true;
                    }
                    else if (comEx.ErrorCode == E_FAILCURRENT)
                    {
                        retVal = true;
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// Reports open documents whose central path equals the chosen one, ignoring case, in a
        /// message. Their titles follow two line breaks and are separated by one, as in
        /// "\r\n\r\nA\r\nB". Returns true when any exist.
        /// </summary>
        private bool CentralHasConflicts(Autodesk.Revit.ApplicationServices.Application revitApp, string centralPath)
        {
            DocumentSet openDocs = revitApp.Documents;
            string errNames = null;
            bool retVal = false;

            foreach (Document doc in openDocs)
            {
                string docCentral = GetWorksharingCentralFileName(doc);
                if (!string.IsNullOrWhiteSpace(docCentral))
                {
                    if (string.Compare(centralPath, docCentral, true) == 0)
                    {
                        if (errNames == null)
                        {
                            errNames = "\r\n\r\n";
                        }
                        else
                        {
                            errNames += "\r\n";
                        }
                        errNames += doc.Title;
                    }
                }
            }

            if (errNames != null)
            {
                retVal = true;
                MessageBox.Show(
                    string.Format(ICRevitResources.STR_Message_OpenDocsConflict, errNames),
                    ICRevitResources.STR_Common_CompanyName,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Hand);
            }
            return retVal;
        }

        /// <summary>
        /// Direction of a property sync: FromFile carries Revit values to the vault, ToFile carries
        /// vault values into Revit, and NoDir is rejected.
        /// </summary>
        public enum PropActionDir
        {
            NoDir = 0,
            FromFile = 1,
            ToFile = 2
        }
    }
}
