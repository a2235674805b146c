// Stand-in: the host application session holding the open documents.
namespace Autodesk.Revit.ApplicationServices
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;
	using Autodesk.Revit.DB;
	using Autodesk.Revit.DB.Events;
	using Autodesk.Revit.UI;

	/// <summary>The host session: open documents, version, opening files.</summary>
	public class Application
	{
		private readonly List<Document> m_documents = new List<Document>();

		internal Application()
		{
			Controlled = new ControlledApplication(this);
		}

		/// <summary>From the REVIT_VERSION environment variable, "2020" when unset.</summary>
		public string VersionNumber
		{
			get
			{
				string version = Environment.GetEnvironmentVariable("REVIT_VERSION");
				return string.IsNullOrEmpty(version) ? "2020" : version;
			}
		}

		public DocumentSet Documents
		{
			get { return new DocumentSet(m_documents); }
		}

		internal ControlledApplication Controlled { get; }

		internal List<IExternalApplication> LoadedApplications { get; } = new List<IExternalApplication>();

		/// <summary>The last opened document still open in the user interface.</summary>
		internal Document ActiveDocument
		{
			get { return m_documents.LastOrDefault(d => d.ActiveView != null); }
		}

		/// <summary>Opens a model without showing it in the user interface.</summary>
		public Document OpenDocumentFile(string fileName)
		{
			return Open(fileName, false, null);
		}

		/// <summary>Raises DocumentOpening, reads the file unless cancelled, raises DocumentOpened.</summary>
		internal Document Open(string fileName, bool inUI, WorksetConfiguration worksets)
		{
			string path = Path.GetFullPath(fileName);
			if (!File.Exists(path))
			{
				throw new FileNotFoundException("The model file does not exist.", path);
			}
			DocumentOpeningEventArgs opening = new DocumentOpeningEventArgs(path);
			Raise(opening);
			if (opening.IsCancelled())
			{
				throw new OperationCanceledException("Opening " + path + " was cancelled.");
			}
			Document doc = m_documents.FirstOrDefault(d => string.Equals(d.PathName, path, StringComparison.OrdinalIgnoreCase));
			if (doc != null)
			{
				m_documents.Remove(doc);
				m_documents.Add(doc);
				doc.InUI |= inUI;
				return doc;
			}
			doc = new Document(this, path);
			ModelFile.Read(doc, path);
			worksets?.Apply(doc);
			doc.InUI = inUI;
			m_documents.Add(doc);
			Raise(new DocumentOpenedEventArgs(doc));
			return doc;
		}

		internal void Remove(Document doc)
		{
			m_documents.Remove(doc);
		}

		internal void Raise<T>(T args) where T : EventArgs
		{
			Controlled.Raise(args);
		}
	}
}
