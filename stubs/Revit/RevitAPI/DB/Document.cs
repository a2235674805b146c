// Stand-in: the host's model document, kept in memory and stored as a small XML file.
namespace Autodesk.Revit.DB
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;
	using Autodesk.Revit.ApplicationServices;
	using Autodesk.Revit.DB.Events;

	/// <summary>An open model: its elements, links and worksets, saving, syncing and exporting.</summary>
	public class Document
	{
		private readonly List<Element> m_elements = new List<Element>();
		private int m_lastId;
		private View m_view;

		internal Document(Application application, string pathName)
		{
			Application = application;
			PathName = pathName;
			Reset();
		}

		public Application Application { get; }

		public string PathName { get; private set; }

		public string Title
		{
			get { return Path.GetFileNameWithoutExtension(PathName); }
		}

		/// <summary>True when the model names a central model.</summary>
		public bool IsWorkshared
		{
			get { return !string.IsNullOrEmpty(CentralPath); }
		}

		public bool IsModified { get; internal set; }

		public bool IsFamilyDocument
		{
			get { return string.Equals(Path.GetExtension(PathName), ".rfa", StringComparison.OrdinalIgnoreCase); }
		}

		/// <summary>The model's plan view when the document is open in the user interface, else null.</summary>
		public View ActiveView
		{
			get { return InUI ? m_view : null; }
		}

		public ProjectInfo ProjectInformation { get; private set; }

		internal bool InUI { get; set; }

		internal string CentralPath { get; set; }

		internal bool Transmitted { get; set; }

		internal List<Element> Elements
		{
			get { return m_elements; }
		}

		internal List<ExternalFileReference> Links { get; } = new List<ExternalFileReference>();

		internal List<Workset> Worksets { get; } = new List<Workset>();

		internal Transaction OpenTransaction { get; set; }

		public ModelPath GetWorksharingCentralModelPath()
		{
			return IsWorkshared ? new ModelPath(CentralPath) : null;
		}

		/// <summary>Raises DocumentSaving, writes the file, raises DocumentSaved.</summary>
		public void Save()
		{
			Raise(new DocumentSavingEventArgs(this));
			ModelFile.Write(this, PathName, CentralPath);
			IsModified = false;
			Raise(new DocumentSavedEventArgs(this));
		}

		/// <summary>Raises DocumentSaving, writes the new file, takes its path, raises DocumentSavedAs.</summary>
		public void SaveAs(string filepath)
		{
			string path = Path.GetFullPath(filepath);
			Raise(new DocumentSavingEventArgs(this));
			ModelFile.Write(this, path, CentralPath);
			PathName = path;
			IsModified = false;
			Raise(new DocumentSavedAsEventArgs(this));
		}

		/// <summary>Raises DocumentClosing and closes without saving.</summary>
		public bool Close()
		{
			Raise(new DocumentClosingEventArgs(this));
			Application?.Remove(this);
			return true;
		}

		/// <summary>DWF export of the views into folder/name.dwf.</summary>
		public bool Export(string folder, string name, ViewSet views, DWFExportOptions options)
		{
			return Export(folder, name, ImportExportFileFormat.DWF, views.Cast<View>());
		}

		/// <summary>DWG export: folder/name.dwg for the views and folder/name-SHEETNUMBER.dwg per sheet.</summary>
		public bool Export(string folder, string name, ICollection<ElementId> views, DWGExportOptions options)
		{
			return Export(folder, name, ImportExportFileFormat.DWG, m_elements.OfType<View>().Where(v => views.Contains(v.Id)));
		}

		/// <summary>Raises the sync events and copies this model into its central file.</summary>
		public void SynchronizeWithCentral(SynchronizeWithCentralOptions options)
		{
			if (!IsWorkshared)
			{
				throw new InvalidOperationException("The document is not workshared.");
			}
			DocumentSynchronizingWithCentralEventArgs syncing = new DocumentSynchronizingWithCentralEventArgs(this, options);
			Raise(syncing);
			if (syncing.IsCancelled())
			{
				throw new OperationCanceledException("Synchronizing with central was cancelled.");
			}
			string central = Path.GetFullPath(CentralPath);
			ModelFile.Write(this, central, File.Exists(central) ? ModelFile.ReadCentralPath(central) : CentralPath);
			if (options.SaveLocalBefore || options.SaveLocalAfter || options.SaveLocalFile)
			{
				ModelFile.Write(this, PathName, CentralPath);
				IsModified = false;
			}
			Raise(new DocumentSynchronizedWithCentralEventArgs(this));
		}

		/// <summary>Reads the central's content into this model, then reports the finished progress.</summary>
		public void ReloadLatest()
		{
			if (!IsWorkshared)
			{
				throw new InvalidOperationException("The document is not workshared.");
			}
			string central = CentralPath;
			Raise(new ProgressChangedEventArgs(ProgressStage.Started, "Reload Latest"));
			ModelFile.Read(this, Path.GetFullPath(central));
			CentralPath = central;
			Raise(new ProgressChangedEventArgs(ProgressStage.Finished, "Reload Latest"));
		}

		/// <summary>Empties the model, leaving its project information and plan view.</summary>
		internal void Reset()
		{
			m_elements.Clear();
			Links.Clear();
			Worksets.Clear();
			ProjectInformation = new ProjectInfo(this);
			m_view = new View(this, "Level 1", new Category("Views"));
		}

		/// <summary>Adds an element and gives it a new id.</summary>
		internal ElementId Add(Element element)
		{
			m_elements.Add(element);
			return NewId();
		}

		internal ElementId NewId()
		{
			return new ElementId(++m_lastId);
		}

		internal void Raise<T>(T args) where T : EventArgs
		{
			Application?.Raise(args);
		}

		private bool Export(string folder, string name, ImportExportFileFormat format, IEnumerable<View> views)
		{
			string path = Path.Combine(folder, name);
			FileExportingEventArgs exporting = new FileExportingEventArgs(path, this);
			Raise(exporting);
			if (exporting.IsCancelled())
			{
				return false;
			}
			string ext = "." + format.ToString().ToLowerInvariant();
			string stem = name.EndsWith(ext, StringComparison.OrdinalIgnoreCase) ? name.Substring(0, name.Length - ext.Length) : name;
			Directory.CreateDirectory(folder);
			File.WriteAllText(Path.Combine(folder, stem + ext), format + " of " + Title + ": " + string.Join(", ", views.Select(v => v.Name)) + "\n");
			if (format == ImportExportFileFormat.DWG)
			{
				foreach (ViewSheet sheet in m_elements.OfType<ViewSheet>().Where(s => !s.IsPlaceholder))
				{
					File.WriteAllText(Path.Combine(folder, stem + "-" + sheet.SheetNumber + ext), format + " of " + Title + " sheet " + sheet.SheetNumber + "\n");
				}
			}
			Raise(new FileExportedEventArgs(path, format, this));
			return true;
		}
	}
}
