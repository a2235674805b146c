// Stand-in: the host program's logic, driven by typed commands or by tests.
namespace RevitHost
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;
	using System.Reflection;
	using System.Text;
	using System.Xml;
	using Autodesk.Revit.ApplicationServices;
	using Autodesk.Revit.DB;
	using Autodesk.Revit.UI;

	/// <summary>Loads add-ins from manifests and runs the typed commands against the host session.</summary>
	public class Host
	{
		private readonly List<IExternalApplication> m_addIns = new List<IExternalApplication>();

		public Host()
		{
			Application = new Application();
			UIControlledApplication = new UIControlledApplication(Application);
		}

		public Application Application { get; }

		public UIControlledApplication UIControlledApplication { get; }

		public IList<RibbonPanel> RibbonPanels
		{
			get { return UIControlledApplication.GetRibbonPanels(); }
		}

		/// <summary>True once quit has run.</summary>
		public bool HasQuit { get; private set; }

		/// <summary>The document of the active UI document, or null.</summary>
		public Document ActiveDocument
		{
			get { return new UIApplication(Application).ActiveUIDocument?.Document; }
		}

		/// <summary>Loads each application add-in of a manifest and calls its OnStartup; one line per add-in.</summary>
		public string LoadAddIn(string manifestPath)
		{
			StringBuilder text = new StringBuilder();
			try
			{
				XmlDocument xml = new XmlDocument();
				xml.Load(manifestPath);
				string folder = Path.GetDirectoryName(Path.GetFullPath(manifestPath));
				// Only add-ins of type Application are loaded here, unlike Revit, which also loads
				// manifest entries of type Command.
				foreach (XmlElement node in xml.SelectNodes("/RevitAddIns/AddIn[@Type='Application']"))
				{
					string className = node["FullClassName"]?.InnerText.Trim();
					string result;
					try
					{
						string assemblyPath = Path.Combine(folder, node["Assembly"].InnerText.Trim().Replace('\\', Path.DirectorySeparatorChar));
						Type type = Assembly.LoadFrom(assemblyPath).GetType(className, true);
						IExternalApplication addIn = (IExternalApplication)Activator.CreateInstance(type, true);
						m_addIns.Add(addIn);
						Application.LoadedApplications.Add(addIn);
						result = addIn.OnStartup(UIControlledApplication).ToString();
					}
					catch (Exception ex)
					{
						result = "Failed: " + Message(ex);
					}
					Line(text, "add-in " + className + ": " + result);
				}
			}
			catch (Exception ex)
			{
				Line(text, "manifest " + manifestPath + ": Failed: " + Message(ex));
			}
			return text.ToString().TrimEnd();
		}

		/// <summary>Runs one typed command and returns what it printed.</summary>
		public string Execute(string line)
		{
			string[] parts = line.Trim().Split(new[] { ' ' }, 2);
			string verb = parts[0].ToLowerInvariant();
			string arg = parts.Length > 1 ? parts[1].Trim() : "";
			try
			{
				switch (verb)
				{
					case "":
						return "";
					case "open":
						return Open(arg);
					case "save":
						Active().Save();
						return "saved " + Active().PathName;
					case "saveas":
						Active().SaveAs(arg);
						return "saved as " + Active().PathName;
					case "sync":
						return Sync(arg);
					case "reload":
						Active().ReloadLatest();
						return "reloaded " + Active().PathName;
					case "export":
						return Export(arg);
					case "close":
						Document doc = Active();
						doc.Close();
						return "closed " + doc.PathName;
					case "buttons":
						return Buttons();
					case "click":
						return Click(arg);
					case "quit":
						return Quit();
					default:
						return "unknown command: " + verb;
				}
			}
			catch (OperationCanceledException ex)
			{
				return verb + " cancelled: " + ex.Message;
			}
			catch (Exception ex)
			{
				return verb + " failed: " + Message(ex);
			}
		}

		private string Open(string path)
		{
			ModelPath modelPath = ModelPathUtils.ConvertUserVisiblePathToModelPath(Path.GetFullPath(path));
			UIDocument uiDoc = new UIApplication(Application).OpenAndActivateDocument(modelPath, new OpenOptions(), false);
			return "opened " + uiDoc.Document.PathName;
		}

		private string Sync(string flags)
		{
			Document doc = Active();
			SynchronizeWithCentralOptions options = new SynchronizeWithCentralOptions();
			foreach (string flag in flags.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
			{
				PropertyInfo property = typeof(SynchronizeWithCentralOptions).GetProperty(flag, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
				if (property == null)
				{
					return "sync failed: unknown option " + flag;
				}
				property.SetValue(options, true);
			}
			doc.SynchronizeWithCentral(options);
			return "synchronized " + doc.PathName + " with " + ModelPathUtils.ConvertModelPathToUserVisiblePath(doc.GetWorksharingCentralModelPath());
		}

		private string Export(string arg)
		{
			string[] words = arg.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length < 3)
			{
				return "export failed: usage export DWG|DWF FOLDER NAME";
			}
			Document doc = Active();
			string format = words[0].ToUpperInvariant();
			string folder = Path.GetFullPath(string.Join(" ", words.Skip(1).Take(words.Length - 2)));
			string name = words[words.Length - 1];
			bool done;
			if (format == "DWG")
			{
				done = doc.Export(folder, name, new List<ElementId> { doc.ActiveView.Id }, new DWGExportOptions());
			}
			else if (format == "DWF")
			{
				ViewSet views = new ViewSet();
				views.Insert(doc.ActiveView);
				done = doc.Export(folder, name, views, new DWFExportOptions());
			}
			else
			{
				return "export failed: unknown format " + words[0];
			}
			return done ? "exported " + format + " " + Path.Combine(folder, name) : "export cancelled";
		}

		private string Buttons()
		{
			StringBuilder text = new StringBuilder();
			foreach (PushButton button in AllButtons())
			{
				Line(text, button.Name + (IsAvailable(button) ? " available" : " unavailable"));
			}
			return text.ToString().TrimEnd();
		}

		private string Click(string name)
		{
			PushButton button = AllButtons().FirstOrDefault(b => b.Name == name);
			if (button == null)
			{
				return "click failed: no button " + name;
			}
			if (!IsAvailable(button))
			{
				return name + ": unavailable";
			}
			IExternalCommand command = (IExternalCommand)Create(button, button.ClassName);
			string message = "";
			Result result = command.Execute(new ExternalCommandData(new UIApplication(Application)), ref message, new ElementSet());
			return name + ": " + result + (string.IsNullOrEmpty(message) ? "" : " " + message);
		}

		/// <summary>Closes the open documents (raising DocumentClosing), then calls each add-in's OnShutdown.</summary>
		private string Quit()
		{
			StringBuilder text = new StringBuilder();
			foreach (Document doc in Application.Documents.Cast<Document>().Reverse())
			{
				doc.Close();
				Line(text, "closed " + doc.PathName);
			}
			foreach (IExternalApplication addIn in m_addIns)
			{
				string result;
				try
				{
					result = addIn.OnShutdown(UIControlledApplication).ToString();
				}
				catch (Exception ex)
				{
					result = "Failed: " + Message(ex);
				}
				Line(text, "shutdown " + addIn.GetType().FullName + ": " + result);
			}
			m_addIns.Clear();
			HasQuit = true;
			return text.ToString().TrimEnd();
		}

		/// <summary>Disabled buttons are unavailable; without an availability class a button needs an active document.</summary>
		private bool IsAvailable(PushButton button)
		{
			if (!button.Enabled)
			{
				return false;
			}
			UIApplication uiApp = new UIApplication(Application);
			if (string.IsNullOrEmpty(button.AvailabilityClassName))
			{
				return uiApp.ActiveUIDocument != null;
			}
			try
			{
				IExternalCommandAvailability check = (IExternalCommandAvailability)Create(button, button.AvailabilityClassName);
				// This stub always passes an empty category set, unlike Revit, which passes the
				// categories of the current selection.
				return check.IsCommandAvailable(uiApp, new CategorySet());
			}
			catch
			{
				return false;
			}
		}

		private IEnumerable<PushButton> AllButtons()
		{
			return RibbonPanels.SelectMany(p => p.GetItems()).OfType<PushButton>();
		}

		/// <summary>Creates a class, internal ones too, by name from the button's assembly.</summary>
		private static object Create(PushButton button, string className)
		{
			string simpleName = Path.GetFileNameWithoutExtension(button.AssemblyName);
			Assembly assembly = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == simpleName)
				?? Assembly.LoadFrom(button.AssemblyName);
			return Activator.CreateInstance(assembly.GetType(className, true), true);
		}

		private Document Active()
		{
			Document doc = ActiveDocument;
			if (doc == null)
			{
				throw new InvalidOperationException("no active document");
			}
			return doc;
		}

		private static string Message(Exception ex)
		{
			while (ex is TargetInvocationException && ex.InnerException != null)
			{
				ex = ex.InnerException;
			}
			return ex.Message;
		}

		private static void Line(StringBuilder text, string line)
		{
			text.Append(line).Append('\n');
		}
	}
}
