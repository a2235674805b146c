// Stand-in: the host's model path conversions.
namespace Autodesk.Revit.DB
{
	using System;

	/// <summary>Converts between file paths and model paths.</summary>
	public static class ModelPathUtils
	{
		public static ModelPath ConvertUserVisiblePathToModelPath(string userVisiblePath)
		{
			if (string.IsNullOrEmpty(userVisiblePath))
			{
				throw new ArgumentException("The path is empty.", nameof(userVisiblePath));
			}
			return new ModelPath(userVisiblePath);
		}

		public static string ConvertModelPathToUserVisiblePath(ModelPath path)
		{
			if (path == null)
			{
				throw new ArgumentNullException(nameof(path));
			}
			return path.UserVisiblePath;
		}
	}
}
