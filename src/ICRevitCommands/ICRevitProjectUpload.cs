/*
 * Ribbon command that starts the link handler's project upload for the active document and its
 * vault record, with true as the last flag.
 */
namespace ICRevitCommands
{
	using Autodesk.Revit.Attributes;
	using Autodesk.Revit.DB;
	using Autodesk.Revit.UI;
	using BlueCieloECM.InnoCielo.Interop.AMLink;
	using ICRevitForms;
	using ICRevitUtils;

	[Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
	public class ICRevitProjectUpload : CICRevitCommandHandler
	{
		public override void CommandHandler(Document revitDoc, ComObject<AMLinkDocument> linkDoc, ICRevitHandler linkHandler, UIApplication revitApp)
        {
            linkHandler.ManageProjectUpload(revitDoc, linkDoc, true);
        }
		public override bool ShowProgressBar()
        {
			// True wraps the call in the progress form, whose window handle and progress bar reach
			// the link handler.
			return true;
        }
    }
}
