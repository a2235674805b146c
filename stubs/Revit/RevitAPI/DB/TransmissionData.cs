// Stand-in: the host's transmission data, the links of a model file read without opening it.
namespace Autodesk.Revit.DB
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;

	/// <summary>A model file's links as last saved, and the changes wanted for them.</summary>
	public class TransmissionData
	{
		private readonly Document m_model;
		private readonly Dictionary<ElementId, ExternalFileReference> m_desired = new Dictionary<ElementId, ExternalFileReference>();

		private TransmissionData(Document model)
		{
			m_model = model;
			IsTransmitted = model.Transmitted;
		}

		public bool IsTransmitted { get; set; }

		/// <summary>Reads the links of a model file; null when the file does not exist.</summary>
		public static TransmissionData ReadTransmissionData(ModelPath path)
		{
			string file = Path.GetFullPath(ModelPathUtils.ConvertModelPathToUserVisiblePath(path));
			if (!File.Exists(file))
			{
				return null;
			}
			Document model = new Document(null, file);
			ModelFile.Read(model, file);
			return new TransmissionData(model);
		}

		/// <summary>Writes the wanted link paths and the transmitted flag into the model file.</summary>
		public static void WriteTransmissionData(ModelPath path, TransmissionData data)
		{
			string file = Path.GetFullPath(ModelPathUtils.ConvertModelPathToUserVisiblePath(path));
			ModelFile.WriteLinks(file, data.IsTransmitted, data.m_desired.Values);
		}

		public ICollection<ElementId> GetAllExternalFileReferenceIds()
		{
			return m_model.Links.Select(l => l.Id).ToList();
		}

		public ExternalFileReference GetLastSavedReferenceData(ElementId elemId)
		{
			return ExternalFileUtils.GetExternalFileReference(m_model, elemId);
		}

		public void SetDesiredReferenceData(ElementId elemId, ModelPath path, PathType pathType, bool shouldLoad)
		{
			ExternalFileReference last = GetLastSavedReferenceData(elemId);
			string folder = Path.GetDirectoryName(m_model.PathName);
			m_desired[elemId] = new ExternalFileReference(elemId, last.Index, last.ExternalFileReferenceType,
				ModelPathUtils.ConvertModelPathToUserVisiblePath(path), pathType, shouldLoad, folder);
		}
	}
}
