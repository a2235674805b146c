/*
 * Ribbon command that runs the link handler's family inspection on the active document inside the
 * base class's progress form.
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
    public class ICRevitFamilyInspector : CICRevitCommandHandler
    {
        public override void CommandHandler(Document revitDoc, ComObject<AMLinkDocument> linkDoc, ICRevitHandler linkHandler, UIApplication revitApp)
        {
            // Only revitDoc is passed on, yet the base class still refuses a document the vault
            // does not hold.
            linkHandler.InspectFamilies(revitDoc);
        }
		public override bool ShowProgressBar()
        {
			return true;
        }
    }
}
