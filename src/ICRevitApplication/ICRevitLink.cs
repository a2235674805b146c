/*
 * Connects Revit to a document-management link handler. The availability classes enable or disable
 * ribbon commands using the active document's attributes. The application class forwards Revit's
 * document lifecycle events to one shared static handler. OnStartup creates and initialises that
 * handler, builds the menu and subscribes the events, so every event method and GetLinkHandler
 * call assumes startup succeeded. OnShutdown reverses these steps and disposes the handler.
 * Exceptions in event methods are caught and shown in a message box unless silent mode is on;
 * silent mode is recomputed each time a document is opened.
 */
namespace ICRevitApplication
{
	using System;
	using System.Windows.Forms;
	using System.Windows.Media.Imaging;
	using System.Reflection;
	using System.Drawing;
	using System.Collections.Generic;
	using System.IO;
	using System.Runtime.InteropServices;

	using Autodesk.Revit.UI;
	using Autodesk.Revit.DB;
	using Autodesk.Revit.DB.Events;

	using BlueCieloECM.InnoCielo.Interop.AMLink;

	using ICRevitUtils;

	#region Command availability classes
	/// <summary>
	/// Shared base for availability checks that read the active document's attributes through the
	/// static link handler. The subclasses swallow every exception and then report the command as
	/// unavailable.
	/// </summary>
	internal abstract class CommandAvailabilityBase : IExternalCommandAvailability
	{
		public abstract bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories);

		/// <summary>
		/// Yields a null document when there is no application or no active UI document, and passes
		/// that null on to GetDocumentAttributes unchanged. The document also goes back through the
		/// out parameter so subclasses can test it further.
		/// </summary>
		protected CurrentDocumentAttributes GetCurDocAttrs(UIApplication applicationData, out Document revitDoc)
		{
			UIDocument uiDoc = null;
			if (applicationData != null)
				uiDoc = applicationData.ActiveUIDocument;

			revitDoc = (uiDoc == null) ? null : uiDoc.Document;
			return ICRevitExtApp.GetLinkHandler().GetDocumentAttributes(revitDoc);
		}
	}

	internal class BCMDocumentCmdAvailability: CommandAvailabilityBase
	{
		public override bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories)
		{
			bool bAvailable = false;
			try
			{
				Document revitDoc = null;
				// Enabled only when the attributes have m_isMeridian set. Any exception, including
				// one from a null attributes result, leaves the command disabled.
				bAvailable = GetCurDocAttrs(applicationData, out revitDoc).m_isMeridian;
			}
			catch {}
			return bAvailable;
		}
	}

	internal class CleanUpBackUpCmdAvailability: CommandAvailabilityBase
	{
		public override bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories)
		{
			bool bAvailable = false;
			try
			{
				Document revitDoc = null;
				CurrentDocumentAttributes docAttrs = GetCurDocAttrs(applicationData, out revitDoc);
				// Both flags must be set before the handler is asked anything. The handler's
				// boolean answer, called with a null second argument and true as the last, becomes
				// the availability unchanged.
				if (docAttrs.m_isMeridian && docAttrs.m_isShared)
				{
					bAvailable = ICRevitExtApp.GetLinkHandler().CleanupWorksharingTempBackup(revitDoc, null, true);
				}
			}
			catch {}
			return bAvailable;
		}
	}

	internal class PublishAsDWFCmdAvailability: CommandAvailabilityBase
	{
		public override bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories)
		{
			bool bAvailable = false;
			try
			{
				Document revitDoc = null;
				CurrentDocumentAttributes docAttrs = GetCurDocAttrs(applicationData, out revitDoc);
				// A document without m_isMeridian stays disabled whatever its m_isHybrid flag is.
				// Otherwise the hybrid flag alone decides.
				if (docAttrs.m_isMeridian)
					bAvailable = docAttrs.m_isHybrid;
			}
			catch {}
			return bAvailable;
		}
	}

	internal class ProjectUploadCmdAvailability: CommandAvailabilityBase
	{
		public override bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories)
		{
			bool bAvailable = false;
			try
			{
				Document revitDoc = null;
				// The attributes result is discarded; this call serves only to fetch the active
				// document, which may be null. The availability is whatever ManageProjectUpload
				// returns when called with false as its last argument.
				GetCurDocAttrs(applicationData, out revitDoc);
				bAvailable = ICRevitExtApp.GetLinkHandler().ManageProjectUpload(revitDoc, null, false);
			}
			catch {}
			return bAvailable;
		}
	}

	internal class FamilyInspectorCmdAvailability: CommandAvailabilityBase
	{
		public override bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories)
		{
			bool bAvailable = false;
			try
			{
				Document revitDoc = null;
				GetCurDocAttrs(applicationData, out revitDoc);
				// Disabled when no document is active. Otherwise any non-family document enables
				// the command, and the handler's attributes play no part.
				if (revitDoc != null)
					bAvailable = !revitDoc.IsFamilyDocument;
			}
			catch {}
			return bAvailable;
		}
	}

	/// <summary>
	/// Does not derive from the base class and reports the command as available in every context,
	/// even when no document is open.
	/// </summary>
	internal class CreateLocalCmdAvailability: IExternalCommandAvailability
	{
		public bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories)
		{
			return true;
		}
	}
	#endregion

	[
		Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual),
		Autodesk.Revit.Attributes.Regeneration(Autodesk.Revit.Attributes.RegenerationOption.Manual)
	]
	partial class ICRevitExtApp : IExternalApplication
	{
		// Message boxes won't appear in silent mode
		static ICRevitHandler m_LinkHandler = null;

		/// <summary>
		/// OnDocumentChanged sets this button to enabled on every document change and dereferences
		/// it, so it must already be assigned before that event first fires.
		/// </summary>
		private Autodesk.Revit.UI.PushButton m_btnCleanupBackup = null;

		/// <summary>
		/// Set at startup to the caption of the reload-latest operation. OnProgressChanged compares
		/// captions of finished progress operations against it, ignoring case, and does nothing at
		/// all while it is null or blank.
		/// </summary>
		private string	m_reloadTitle;
		/// <summary>
		/// Set on each document opening from GetBCAccessorIsActive and copied into the handler's
		/// SilentMode. It starts false, so errors raised before the first opening still show
		/// message boxes.
		/// </summary>
		private bool	m_silentMode;
		// Event handlers.
		#region Event handlers

		public Result OnStartup(UIControlledApplication application)
		{
			Result ret = Result.Succeeded;
			try
			{
				// The handler is created and initialised before AttachEvents runs, so no event can
				// reach an unset handler. If any step throws, Failed is returned to Revit.
				m_LinkHandler = new ICRevitHandler();
				if (m_LinkHandler == null)
					throw new ICRevitError(ICRevitResources.STR_ErrMsg_UnspecifiedError);

				m_LinkHandler.InitHandler();
				CreateMenu(application);
				AttachEvents(application);
				// Assigned last: if an earlier step throws, the title stays null and
				// OnProgressChanged ignores all progress events.
				m_reloadTitle = ICRevitResources.STR_ActionTitle_ReloadLatest;
			}
			catch (System.Exception ex)
			{
				if (!m_silentMode)
					MessageBox.Show(ex.Message, ex.Source, MessageBoxButtons.OK, MessageBoxIcon.Error);
				ret = Result.Failed;
			}
			return ret;
		}

		public Result OnShutdown(UIControlledApplication application)
		{
			try
			{
				// Events are detached before the handler is disposed so that no event reaches a
				// disposed handler. Succeeded is returned even when one of these steps throws.
				DetachEvents(application);
				DestroyMenu(application);

				if (m_LinkHandler != null)
				{
					m_LinkHandler.Dispose();
					m_LinkHandler = null;
				}
			}
			catch (System.Exception ex)
			{
				if (!m_silentMode)
					MessageBox.Show(ex.Message, ex.Source, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			return Result.Succeeded;
 		}

		public void OnReloadedLatest(Document revitDoc)
		{
			try
			{
				m_LinkHandler.OnUpdateFromCentral(revitDoc);
			}
			catch (System.Exception ex)
			{
				if (!m_silentMode)
					MessageBox.Show(ex.Message, ex.Source, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		public void OnDocumentCreating(object sender, EventArgs arguments)
		{
		}

		public void OnDocumentCreated(object sender, EventArgs arguments)
		{
		}

		public void OnDocumentOpening(object sender, EventArgs arguments)
		{
			try
			{
				// The sender is wrapped in a UIApplication so the active document and the loaded
				// applications can be read. A sender of any other type makes the cast null, and
				// the resulting exception is caught and reported below.
				Autodesk.Revit.UI.UIApplication revitUIApp = new Autodesk.Revit.UI.UIApplication(sender as Autodesk.Revit.ApplicationServices.Application);
				DocumentOpeningEventArgs revitEvArgs = arguments as DocumentOpeningEventArgs;

				Autodesk.Revit.UI.UIDocument uiDoc = revitUIApp.ActiveUIDocument;
				Document revitDoc = (uiDoc == null) ? null : uiDoc.Document;
				string sPathName = revitEvArgs.PathName;
				// Silent mode is refreshed on every opening and pushed to the handler before the
				// handler is asked anything, so the handler's dialogs follow the same setting.
				m_silentMode = GetBCAccessorIsActive(revitUIApp);
				m_LinkHandler.SilentMode = m_silentMode; 

				// The handler is consulted only when the path differs from the active document's
				// path, compared ignoring case. For example, "C:\a.rvt" matches "c:\A.RVT", so
				// reopening the active file skips the handler. A true answer from the handler
				// cancels Revit's open.
				if ((revitDoc == null) || (String.Compare(revitDoc.PathName, sPathName, true) != 0))
				{
					if (m_LinkHandler.OnBeforeDocumentOpen(sPathName))
					{
						revitEvArgs.Cancel();
					}
				}
			}
			catch (System.Exception ex)
			{
				if (!m_silentMode)
					MessageBox.Show(ex.Message, ex.Source, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		public void OnDocumentOpened(object sender, EventArgs arguments)
		{
			try
			{
				DocumentOpenedEventArgs revitEvArgs = arguments as DocumentOpenedEventArgs;
				Document newDoc = revitEvArgs.Document;
				if (newDoc != null)
				{
					m_LinkHandler.OnAfterDocumentOpen(newDoc);
				}
			}
			catch (System.Exception ex)
			{
				if (!m_silentMode)
					MessageBox.Show(ex.Message, ex.Source, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		public void OnDocumentSaving(object sender, EventArgs arguments)
		{
			try
			{
				DocumentSavingEventArgs revitEvArgs = arguments as DocumentSavingEventArgs;
				m_LinkHandler.OnBeforeDocumentSave(revitEvArgs.Document);
			}
			catch (System.Exception ex)
			{
				if (!m_silentMode)
					MessageBox.Show(ex.Message, ex.Source, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		public void OnDocumentSaved(object sender, EventArgs arguments)
		{
			try
			{
				Document revitDoc = null;
				bool bSaveAsOp = false;

				// The Saved and SavedAs events share this method; the argument type tells them
				// apart and sets bSaveAsOp. Any other argument type throws the unspecified error,
				// which the catch block below reports.
				if (arguments is DocumentSavedEventArgs)
				{
					DocumentSavedEventArgs revitEvArgs = arguments as DocumentSavedEventArgs;
					revitDoc = revitEvArgs.Document;
				}
				else if (arguments is DocumentSavedAsEventArgs)
				{
					DocumentSavedAsEventArgs revitEvArgs = arguments as DocumentSavedAsEventArgs;
					revitDoc = revitEvArgs.Document;
					bSaveAsOp = true;
				}
				else
					throw new ICRevitError(ICRevitResources.STR_ErrMsg_UnspecifiedError);

				if (revitDoc != null)
				{
					m_LinkHandler.OnAfterDocumentSave(revitDoc, bSaveAsOp);
				}
			}
			catch (System.Exception ex)
			{
				if (!m_silentMode)
					MessageBox.Show(ex.Message, ex.Source, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		public void OnDocumentClosing(object sender, EventArgs arguments)
		{
			try
			{
				DocumentClosingEventArgs revitEvArgs = arguments as DocumentClosingEventArgs;
				m_LinkHandler.OnBeforeDocumentClose(revitEvArgs.Document);
			}
			catch (System.Exception ex)
			{
				if (!m_silentMode)
					MessageBox.Show(ex.Message, ex.Source, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		public void OnDocumentChanged(object sender, EventArgs arguments)
		{
			try
			{
				Document revitDoc = (arguments as DocumentChangedEventArgs).GetDocument();
				// Writes IsWorkshared into the attributes object the handler keeps for this
				// document. CleanUpBackUpCmdAvailability then sees the current m_isShared value.
				m_LinkHandler.GetDocumentAttributes(revitDoc).m_isShared = revitDoc.IsWorkshared;

				// The button is enabled after every change, whichever document changed.
				m_btnCleanupBackup.Enabled = true;
			}
			catch (System.Exception ex)
			{
				if (!m_silentMode)
					MessageBox.Show(ex.Message, ex.Source, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		public void OnDocumentSynchronizingWithCentral(object sender, EventArgs arguments)
		{
			try
			{
				DocumentSynchronizingWithCentralEventArgs revitEvArgs = arguments as DocumentSynchronizingWithCentralEventArgs;
				Document revitDoc = revitEvArgs.Document;
				// Any one of the three save-local options counts as saving the local file. For
				// example, SaveLocalAfter alone gives true.
				bool bSaveLocalFile = revitEvArgs.Options.SaveLocalFile;
				bSaveLocalFile |= revitEvArgs.Options.SaveLocalAfter;
				bSaveLocalFile |= revitEvArgs.Options.SaveLocalBefore;

				// A false answer from the handler cancels the sync, but only when Revit marks the
				// event as cancellable; otherwise the sync goes ahead.
				if (!m_LinkHandler.OnSyncDocumentToCentral(revitDoc, bSaveLocalFile))
				{
					if (revitEvArgs.Cancellable)
						revitEvArgs.Cancel();
				}
			}
			catch (System.Exception ex)
			{
				if (!m_silentMode)
					MessageBox.Show(ex.Message, ex.Source, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		public void OnDocumentSynchronizedWithCentral(object sender, EventArgs arguments)
		{
			try
			{
				DocumentSynchronizedWithCentralEventArgs revitEvArgs = arguments as DocumentSynchronizedWithCentralEventArgs;
				Document revitDoc = revitEvArgs.Document;
				m_LinkHandler.OnUpdateToCentral(revitDoc);
			}
			catch (System.Exception ex)
			{
				if (!m_silentMode)
					MessageBox.Show(ex.Message, ex.Source, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		public void OnFileExporting(object sender, EventArgs arguments)
		{
			try
			{
				FileExportingEventArgs revitEvArgs = arguments as FileExportingEventArgs;
				Document revitDoc = revitEvArgs.Document;
				string sPathName = revitEvArgs.Path;
				m_LinkHandler.OnBeforeDocumentsExport(sPathName, revitDoc);
			}
			catch (System.Exception ex)
			{
				if (!m_silentMode)
					MessageBox.Show(ex.Message, ex.Source, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		public void OnFileExported(object sender, EventArgs arguments)
		{
			try
			{
				FileExportedEventArgs revitEvArgs = arguments as FileExportedEventArgs;
				ImportExportFileFormat expFormat = revitEvArgs.Format;
				Document revitDoc = revitEvArgs.Document;
				string sPathName = revitEvArgs.Path;
				// The export format is passed along with the path and document, so the handler
				// receives the format Revit reports for this export.
				m_LinkHandler.OnAfterDocumentsExport(sPathName, expFormat, revitDoc);
			}
			catch (System.Exception ex)
			{
				if (!m_silentMode)
					MessageBox.Show(ex.Message, ex.Source, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		public void OnProgressChanged(object sender, EventArgs arguments)
		{
			// With no reload title set, progress events are skipped before any cast or comparison
			// is made.
			if (!string.IsNullOrWhiteSpace(m_reloadTitle))
			{
				try
				{
					ProgressChangedEventArgs revitEvArgs = arguments as ProgressChangedEventArgs;
					string sCaption = revitEvArgs.Caption;
					// Only the Finished stage of an operation whose caption equals the reload
					// title, ignoring case, triggers OnReloadedLatest. Intermediate stages and
					// other operations are ignored. With no active UI document, the Document
					// access throws and the error is reported.
					if ((revitEvArgs.Stage == ProgressStage.Finished) && (!String.IsNullOrWhiteSpace(sCaption)) && (String.Compare(sCaption, m_reloadTitle, StringComparison.OrdinalIgnoreCase) == 0))
					{
						if (sender is Autodesk.Revit.ApplicationServices.Application)
						{
							Autodesk.Revit.UI.UIApplication revitUIApp = new Autodesk.Revit.UI.UIApplication(sender as Autodesk.Revit.ApplicationServices.Application);
							OnReloadedLatest(revitUIApp.ActiveUIDocument.Document);
						}
					}
				}
				catch (System.Exception ex)
				{
					if (!m_silentMode)
						MessageBox.Show(ex.Message, ex.Source, MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
		}

		#endregion

		// Helpers
		#region Helpers

		public static ICRevitHandler GetLinkHandler()
		{
			// Every overload changes the same shared handler. This one clears the owner and the
			// progress bar, so a window set by an earlier caller does not carry over to the next
			// one.
			m_LinkHandler.SetOwner(IntPtr.Zero);
			m_LinkHandler.SetProgCtrl(null);
			return m_LinkHandler;
		}

		public static ICRevitHandler GetLinkHandler(IntPtr hWnd)
		{
			m_LinkHandler.SetOwner(hWnd);
			m_LinkHandler.SetProgCtrl(null);
			return m_LinkHandler;
		}

		public static ICRevitHandler GetLinkHandler(IntPtr hWnd, System.Windows.Forms.ProgressBar progBar)
		{
			m_LinkHandler.SetOwner(hWnd);
			m_LinkHandler.SetProgCtrl(progBar);
			return m_LinkHandler;
		}

		/// <summary>
		/// Resets the owner and the progress bar but keeps the handler alive; only OnShutdown
		/// disposes it.
		/// </summary>
		public static void FreeLinkHandler()
		{
			m_LinkHandler.SetOwner(IntPtr.Zero);
			m_LinkHandler.SetProgCtrl(null);
		}

		private BitmapSource GetImageFromResources(string sImageName)
		{
			// The resource name is the fixed prefix followed by the image name. A missing resource
			// returns a null stream, and the Bitmap constructor then throws.
			using (Stream imageStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("ICRevitLink.Res." + sImageName))
			using (Bitmap myBitmap = new Bitmap(imageStream))
			{
				// GetHbitmap creates a GDI handle that the garbage collector does not free. The
				// finally block releases it even when the conversion throws.
				IntPtr hBmp = myBitmap.GetHbitmap();
				try
				{
					return System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(hBmp, IntPtr.Zero, System.Windows.Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
				}
				finally
				{
					// The image source holds its own copy of the pixels.
					DeleteObject(hBmp);
				}
			}
		}

		/// <summary>
		/// Win32 call that releases the GDI bitmap handle created in GetImageFromResources.
		/// </summary>
		[DllImport("gdi32.dll")]
		private static extern bool DeleteObject(IntPtr hObject);

		private void DestroyMenu(UIControlledApplication application)
		{
		}

		private void AttachEvents(UIControlledApplication application)
		{
			Autodesk.Revit.ApplicationServices.ControlledApplication revitApp = application.ControlledApplication;
			// ProgressChanged is subscribed only when the version number does not contain "2013".
			// DetachEvents repeats the same test, so the unsubscribe always matches the subscribe.
			bool bOldVersion = revitApp.VersionNumber.Contains("2013");

			revitApp.DocumentCreating += new EventHandler<DocumentCreatingEventArgs>(this.OnDocumentCreating);
			revitApp.DocumentCreated += new EventHandler<DocumentCreatedEventArgs>(this.OnDocumentCreated);

			revitApp.DocumentOpening += new EventHandler<DocumentOpeningEventArgs>(this.OnDocumentOpening);
			revitApp.DocumentOpened += new EventHandler<DocumentOpenedEventArgs>(this.OnDocumentOpened);

			revitApp.DocumentSaving += new EventHandler<DocumentSavingEventArgs>(this.OnDocumentSaving);
			revitApp.DocumentSaved += new EventHandler<DocumentSavedEventArgs>(this.OnDocumentSaved);
			// SavedAs goes to the same method as Saved; OnDocumentSaved tells them apart by
			// argument type.
			revitApp.DocumentSavedAs += new EventHandler<DocumentSavedAsEventArgs>(this.OnDocumentSaved);

			revitApp.DocumentClosing += new EventHandler<DocumentClosingEventArgs>(this.OnDocumentClosing);
			revitApp.DocumentChanged += new EventHandler<DocumentChangedEventArgs>(this.OnDocumentChanged);

			revitApp.DocumentSynchronizingWithCentral += new EventHandler<DocumentSynchronizingWithCentralEventArgs>(this.OnDocumentSynchronizingWithCentral);
			revitApp.DocumentSynchronizedWithCentral += new EventHandler<DocumentSynchronizedWithCentralEventArgs>(this.OnDocumentSynchronizedWithCentral);

			revitApp.FileExporting += new EventHandler<FileExportingEventArgs>(this.OnFileExporting);
			revitApp.FileExported += new EventHandler<FileExportedEventArgs>(this.OnFileExported);

			if (!bOldVersion)
			{
				revitApp.ProgressChanged += new EventHandler<ProgressChangedEventArgs>(this.OnProgressChanged);
			}
		}

		private void DetachEvents(UIControlledApplication application)
		{
			Autodesk.Revit.ApplicationServices.ControlledApplication revitApp = application.ControlledApplication;

			bool bOldVersion = revitApp.VersionNumber.Contains("2013");
			if (!bOldVersion)
			{
				// A new delegate instance still removes the handler, because delegates for the
				// same method on the same target compare equal. Events are detached in the reverse
				// order of AttachEvents.
				revitApp.ProgressChanged -= new EventHandler<ProgressChangedEventArgs>(this.OnProgressChanged);
			}

			revitApp.FileExported -= new EventHandler<FileExportedEventArgs>(this.OnFileExported);
			revitApp.FileExporting -= new EventHandler<FileExportingEventArgs>(this.OnFileExporting);

			revitApp.DocumentSynchronizedWithCentral -= new EventHandler<DocumentSynchronizedWithCentralEventArgs>(this.OnDocumentSynchronizedWithCentral);
			revitApp.DocumentSynchronizingWithCentral -= new EventHandler<DocumentSynchronizingWithCentralEventArgs>(this.OnDocumentSynchronizingWithCentral);

			revitApp.DocumentChanged -= new EventHandler<DocumentChangedEventArgs>(this.OnDocumentChanged);
			revitApp.DocumentClosing -= new EventHandler<DocumentClosingEventArgs>(this.OnDocumentClosing);

			revitApp.DocumentSavedAs -= new EventHandler<DocumentSavedAsEventArgs>(this.OnDocumentSaved);
			revitApp.DocumentSaved -= new EventHandler<DocumentSavedEventArgs>(this.OnDocumentSaved);
			revitApp.DocumentSaving -= new EventHandler<DocumentSavingEventArgs>(this.OnDocumentSaving);

			revitApp.DocumentOpened -= new EventHandler<DocumentOpenedEventArgs>(this.OnDocumentOpened);
			revitApp.DocumentOpening -= new EventHandler<DocumentOpeningEventArgs>(this.OnDocumentOpening);

			revitApp.DocumentCreated -= new EventHandler<DocumentCreatedEventArgs>(this.OnDocumentCreated);
			revitApp.DocumentCreating -= new EventHandler<DocumentCreatingEventArgs>(this.OnDocumentCreating);
		}

		private bool GetBCAccessorIsActive(Autodesk.Revit.UI.UIApplication uiApp)
		{
			bool bAccessorActive = false;
			try
			{
				// For each loaded application whose type full name matches the fixed name,
				// ignoring case, OnStartup is called with null, and a Succeeded result marks the
				// accessor as active. An entry that is not an IExternalApplication makes addapp
				// null; the resulting exception ends the scan and keeps whatever was found so far.
				System.Collections.IEnumerator iter = uiApp.LoadedApplications.GetEnumerator();
				while (iter.MoveNext())
				{
					IExternalApplication addapp = iter.Current as IExternalApplication;
					if (String.Compare(addapp.GetType().FullName, "BlueCieloECM.RevitAccessor.RevitApplication", true) == 0)
					{
						if (addapp.OnStartup(null) == Result.Succeeded)
						{
							bAccessorActive = true;
						}
					}
				}
			}
			catch { }
			return bAccessorActive;
		}

		#endregion
	}
}
