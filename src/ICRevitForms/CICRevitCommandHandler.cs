namespace ICRevitForms
{
	using System;
    using Autodesk.Revit.Attributes;
    using Autodesk.Revit.DB;
    using Autodesk.Revit.UI;
    using ICRevitUtils;

	/// <summary>
	/// The window handle and progress bar let a command report progress.
	/// </summary>
	public delegate void DoCommand(Document RevitDoc, IntPtr hWnd, System.Windows.Forms.ProgressBar progBar, UIApplication revitApp);
}
