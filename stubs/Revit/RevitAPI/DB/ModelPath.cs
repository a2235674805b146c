// Stand-in: the host's model path.
namespace Autodesk.Revit.DB
{
	/// <summary>The path of a model file.</summary>
	public class ModelPath
	{
		internal ModelPath(string path)
		{
			UserVisiblePath = path;
		}

		internal string UserVisiblePath { get; }
	}
}
