/*
 * Ribbon command that hands the active document and its vault record to the link handler's
 * worksharing temp-backup cleanup, with false as the last flag.
 */
namespace ICRevitCommands
{
	using Autodesk.Revit.Attributes;
    using Autodesk.Revit.DB;
	using Autodesk.Revit.UI;
	using BlueCieloECM.InnoCielo.Interop.AMLink;
    using ICRevitForms;
    using ICRevitUtils;

	/// <summary>
	/// Clean up the temporary worksharing backup folder
	/// </summary>
	[Transaction(TransactionMode.ReadOnly)]
    [Regeneration(RegenerationOption.Manual)]
    public class ICRevitCleanupBackup : CICRevitCommandHandler
    {
        public override void CommandHandler(Document revitDoc, ComObject<AMLinkDocument> linkDoc, ICRevitHandler linkHandler, UIApplication revitApp)
        {
			linkHandler.CleanupWorksharingTempBackup(revitDoc, linkDoc, false);
        }
		public override bool ShowProgressBar()
        {
			// False makes the base Execute call RunCommand directly, with no window handle or
			// progress bar.
			return false;
        }
    }
}
