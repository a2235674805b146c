// Stand-in: the host application as seen at start-up, carrying the document events.
namespace Autodesk.Revit.ApplicationServices
{
	using System;
	using System.Collections.Generic;
	using Autodesk.Revit.DB.Events;

	/// <summary>Host events; each is raised with the Application as sender.</summary>
	public class ControlledApplication
	{
		private readonly Application m_application;
		private readonly Dictionary<Type, Delegate> m_handlers = new Dictionary<Type, Delegate>();

		internal ControlledApplication(Application application)
		{
			m_application = application;
		}

		/// <summary>
		/// This comes from the stub Application, which reads REVIT_VERSION and falls back to a
		/// fixed 2020. Revit instead reports the version of the running program.
		/// </summary>
		public string VersionNumber
		{
			get { return m_application.VersionNumber; }
		}

		public event EventHandler<DocumentCreatingEventArgs> DocumentCreating { add { Add(value); } remove { Remove(value); } }
		public event EventHandler<DocumentCreatedEventArgs> DocumentCreated { add { Add(value); } remove { Remove(value); } }
		public event EventHandler<DocumentOpeningEventArgs> DocumentOpening { add { Add(value); } remove { Remove(value); } }
		public event EventHandler<DocumentOpenedEventArgs> DocumentOpened { add { Add(value); } remove { Remove(value); } }
		public event EventHandler<DocumentSavingEventArgs> DocumentSaving { add { Add(value); } remove { Remove(value); } }
		public event EventHandler<DocumentSavedEventArgs> DocumentSaved { add { Add(value); } remove { Remove(value); } }
		public event EventHandler<DocumentSavedAsEventArgs> DocumentSavedAs { add { Add(value); } remove { Remove(value); } }
		public event EventHandler<DocumentClosingEventArgs> DocumentClosing { add { Add(value); } remove { Remove(value); } }
		public event EventHandler<DocumentChangedEventArgs> DocumentChanged { add { Add(value); } remove { Remove(value); } }
		public event EventHandler<DocumentSynchronizingWithCentralEventArgs> DocumentSynchronizingWithCentral { add { Add(value); } remove { Remove(value); } }
		public event EventHandler<DocumentSynchronizedWithCentralEventArgs> DocumentSynchronizedWithCentral { add { Add(value); } remove { Remove(value); } }
		public event EventHandler<FileExportingEventArgs> FileExporting { add { Add(value); } remove { Remove(value); } }
		public event EventHandler<FileExportedEventArgs> FileExported { add { Add(value); } remove { Remove(value); } }
		public event EventHandler<ProgressChangedEventArgs> ProgressChanged { add { Add(value); } remove { Remove(value); } }

		/// <summary>Calls the handlers subscribed to the event whose arguments are given.</summary>
		internal void Raise<T>(T args) where T : EventArgs
		{
			Delegate handlers;
			if (m_handlers.TryGetValue(typeof(EventHandler<T>), out handlers) && handlers != null)
			{
				((EventHandler<T>)handlers)(m_application, args);
			}
		}

		private void Add(Delegate handler)
		{
			Delegate old;
			m_handlers.TryGetValue(handler.GetType(), out old);
			m_handlers[handler.GetType()] = Delegate.Combine(old, handler);
		}

		private void Remove(Delegate handler)
		{
			Delegate old;
			if (m_handlers.TryGetValue(handler.GetType(), out old))
			{
				m_handlers[handler.GetType()] = Delegate.Remove(old, handler);
			}
		}
	}
}
