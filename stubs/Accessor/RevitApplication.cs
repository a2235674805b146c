// Stand-in: the vault's accessor add-in, whose presence puts the link add-in in silent mode.
using Autodesk.Revit.UI;

namespace BlueCieloECM.RevitAccessor
{
	/// <summary>
	/// An add-in that does nothing; starting and stopping it always succeed, also without an application.
	/// </summary>
	public class RevitApplication : IExternalApplication
	{
		public Result OnStartup(UIControlledApplication application)
		{
			return Result.Succeeded;
		}

		public Result OnShutdown(UIControlledApplication application)
		{
			return Result.Succeeded;
		}
	}
}
