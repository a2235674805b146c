// Stand-in: reads and writes the host's model files, which are plain XML of this stand-in's own:
// <model central="/p/central.rvt" transmitted="false">   central present = workshared
//   <projectinfo><param name="Client Name" readonly="false">text</param></projectinfo>
//   <sheet number="A101" name="Plan" placeholder="false"><param .../></sheet>
//   <family name="A1 Metric" category="Title Blocks"/>          (before its instances)
//   <instance family="A1 Metric" name="A1"><param name="Sheet Number">A101</param></instance>
//   <link type="RevitLink|CADLink|DWFMarkup|KeynoteTable|Decal" path="links/b.rvt"
//         pathtype="Absolute|Relative" loaded="true"/>
//   <workset name="Shared Levels" open="true" editable="true"/>
// </model>
// Optional attributes default to false, except loaded, open and editable (true) and pathtype (Absolute).
namespace Autodesk.Revit.DB
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;
	using System.Xml;

	/// <summary>The model file format: reading into a document, writing it back.</summary>
	internal static class ModelFile
	{
		/// <summary>Replaces the document's content with the file's.</summary>
		internal static void Read(Document doc, string file)
		{
			XmlDocument xml = new XmlDocument();
			xml.Load(file);
			XmlElement root = xml.DocumentElement;
			doc.Reset();
			doc.CentralPath = Text(root, "central", null);
			doc.Transmitted = Flag(root, "transmitted", false);
			string folder = Path.GetDirectoryName(doc.PathName);
			Dictionary<string, Family> families = new Dictionary<string, Family>();
			Dictionary<string, FamilySymbol> symbols = new Dictionary<string, FamilySymbol>();
			foreach (XmlElement node in root.ChildNodes.OfType<XmlElement>())
			{
				string name = Text(node, "name", "");
				switch (node.Name)
				{
					case "projectinfo":
						ReadParameters(doc.ProjectInformation, node);
						break;
					case "sheet":
						ReadParameters(new ViewSheet(doc, name, Text(node, "number", ""), Flag(node, "placeholder", false)), node);
						break;
					case "family":
						families[name] = new Family(doc, name, new Category(Text(node, "category", "Generic Models")));
						break;
					case "instance":
						Family family;
						string familyName = Text(node, "family", "");
						if (!families.TryGetValue(familyName, out family))
						{
							throw new InvalidDataException("Instance of unknown family '" + familyName + "' in " + file);
						}
						name = name.Length == 0 ? familyName : name;
						FamilySymbol symbol;
						if (!symbols.TryGetValue(familyName + "\n" + name, out symbol))
						{
							symbols[familyName + "\n" + name] = symbol = new FamilySymbol(doc, name, family);
						}
						ReadParameters(new FamilyInstance(doc, symbol), node);
						break;
					case "link":
						doc.Links.Add(new ExternalFileReference(doc.NewId(), doc.Links.Count,
							Parse<ExternalFileReferenceType>(Text(node, "type", "RevitLink")), Text(node, "path", ""),
							Parse<PathType>(Text(node, "pathtype", "Absolute")), Flag(node, "loaded", true), folder));
						break;
					case "workset":
						doc.Worksets.Add(new Workset(new WorksetId(doc.Worksets.Count + 1), name, Flag(node, "open", true), Flag(node, "editable", true)));
						break;
				}
			}
		}

		/// <summary>The central attribute of a model file, or null.</summary>
		internal static string ReadCentralPath(string file)
		{
			XmlDocument xml = new XmlDocument();
			xml.Load(file);
			return Text(xml.DocumentElement, "central", null);
		}

		/// <summary>Writes the document's content to a file, naming the given central.</summary>
		internal static void Write(Document doc, string file, string central)
		{
			XmlDocument xml = new XmlDocument();
			XmlElement root = (XmlElement)xml.AppendChild(xml.CreateElement("model"));
			Attributes(root, "central", central, "transmitted", doc.Transmitted ? "true" : null);
			WriteParameters(Child(root, "projectinfo"), doc.ProjectInformation);
			foreach (Element element in doc.Elements)
			{
				ViewSheet sheet = element as ViewSheet;
				Family family = element as Family;
				FamilyInstance instance = element as FamilyInstance;
				if (sheet != null)
				{
					WriteParameters(Child(root, "sheet", "number", sheet.SheetNumber, "name", sheet.Name, "placeholder", Bool(sheet.IsPlaceholder)), sheet);
				}
				else if (family != null)
				{
					Child(root, "family", "name", family.Name, "category", family.FamilyCategory.Name);
				}
				else if (instance != null)
				{
					WriteParameters(Child(root, "instance", "family", instance.Symbol.Family.Name, "name", instance.Name), instance);
				}
			}
			foreach (ExternalFileReference link in doc.Links)
			{
				Child(root, "link", "type", link.ExternalFileReferenceType.ToString(), "path", link.StoredPath,
					"pathtype", link.PathType.ToString(), "loaded", Bool(link.IsLoaded));
			}
			foreach (Workset workset in doc.Worksets)
			{
				Child(root, "workset", "name", workset.Name, "open", Bool(workset.IsOpen), "editable", Bool(workset.IsEditable));
			}
			Directory.CreateDirectory(Path.GetDirectoryName(file));
			xml.Save(file);
		}

		/// <summary>Rewrites the given links of a model file in place and sets its transmitted flag.</summary>
		internal static void WriteLinks(string file, bool transmitted, IEnumerable<ExternalFileReference> links)
		{
			XmlDocument xml = new XmlDocument();
			xml.Load(file);
			XmlElement[] nodes = xml.DocumentElement.ChildNodes.OfType<XmlElement>().Where(n => n.Name == "link").ToArray();
			foreach (ExternalFileReference link in links)
			{
				Attributes(nodes[link.Index], "path", link.StoredPath, "pathtype", link.PathType.ToString(), "loaded", Bool(link.IsLoaded));
			}
			xml.DocumentElement.SetAttribute("transmitted", Bool(transmitted));
			xml.Save(file);
		}

		private static void ReadParameters(Element element, XmlElement node)
		{
			foreach (XmlElement param in node.ChildNodes.OfType<XmlElement>().Where(n => n.Name == "param"))
			{
				element.Parameters.Add(new Parameter(element, Text(param, "name", ""), param.InnerText, Flag(param, "readonly", false)));
			}
		}

		private static void WriteParameters(XmlElement node, Element element)
		{
			foreach (Parameter param in element.Parameters)
			{
				Child(node, "param", "name", param.Definition.Name, "readonly", Bool(param.IsReadOnly)).InnerText = param.AsString() ?? "";
			}
		}

		private static XmlElement Child(XmlElement parent, string name, params string[] attributes)
		{
			XmlElement child = (XmlElement)parent.AppendChild(parent.OwnerDocument.CreateElement(name));
			Attributes(child, attributes);
			return child;
		}

		/// <summary>Sets name/value pairs; null values are left out.</summary>
		private static void Attributes(XmlElement node, params string[] pairs)
		{
			for (int i = 0; i + 1 < pairs.Length; i += 2)
			{
				if (pairs[i + 1] != null)
				{
					node.SetAttribute(pairs[i], pairs[i + 1]);
				}
			}
		}

		private static string Text(XmlElement node, string name, string fallback)
		{
			return node.HasAttribute(name) ? node.GetAttribute(name) : fallback;
		}

		private static bool Flag(XmlElement node, string name, bool fallback)
		{
			return node.HasAttribute(name) ? string.Equals(node.GetAttribute(name).Trim(), "true", StringComparison.OrdinalIgnoreCase) : fallback;
		}

		private static string Bool(bool value)
		{
			return value ? "true" : "false";
		}

		private static T Parse<T>(string value)
		{
			return (T)Enum.Parse(typeof(T), value.Trim(), true);
		}
	}
}
