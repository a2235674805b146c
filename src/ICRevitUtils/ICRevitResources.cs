/*
 * Holds the text the add-in shows to the user: titles, menu labels, messages, button captions and
 * column headers. Because these are const fields, their values are copied into each assembly that
 * uses them at compile time, so after a change every such assembly has to be rebuilt.
 */
namespace ICRevitUtils
{
    /// <summary>
    /// The add-in's user-visible strings.
    /// </summary>
    public static class ICRevitResources
    {
        /// <summary>
        /// The same text as the panel name; it is also the title of the progress window.
        /// </summary>
        public const string STR_Common_CompanyName = "Vault Link";
        public const string STR_ActionTitle_ReloadLatest = "Reload Latest";
        public const string STR_ErrMsg_UnspecifiedError = "An unspecified error occurred.";
        /// <summary>
        /// The two line breaks leave a blank line between the explanation and the question.
        /// </summary>
        public const string STR_ErrMsg_CantResolveRefs = "Some linked files cannot be pointed at their vault locations, because the model's vault document is read-only.\r\n\r\nOpen the model anyway?";
        public const string STR_ErrMsg_CurDocIsNotHybrid = "The active model's vault document takes no hybrid parts.";
        public const string STR_ErrMsg_CurDocIsReadOnly = "The active model's vault document is read-only.";
        public const string STR_ErrMsg_CurDocIsNotInVault = "The active model is not a vault document.";
        public const string STR_ErrMsg_NoIniInVault = "The vault holds no AMRevit.ini, or it is empty.";
        public const string STR_ErrMsg_NoRefUpdateOnReadOnly = "The exported files' references were not stored, because the model's vault document is read-only.";
        public const string STR_Error_IsNotCentral = "The selected file is not a central model.";
        public const string STR_Error_NoCentralFile = "The central model could not be opened.";
        public const string STR_Message_LocalCopySource = "Create the local copy from the active central model?";
        /// <summary>
        /// {0} is a composite-format placeholder, so this text goes through string.Format with one
        /// argument. A literal brace added here would have to be doubled.
        /// </summary>
        public const string STR_Message_OpenDocsConflict = "The selected central is in use by these open models:{0}";
        public const string STR_Message_SelectNewLocal = "The file exists already. Select a new file for the local copy.";
        public const string STR_Message_SelectOtherCentral = "The selected file is the active model. Select another central model.";
        public const string STR_Title_SaveLocal = "Save Local Copy As";
        public const string STR_Title_SelectCentral = "Select Central Model";
        /// <summary>
        /// Undo names label steps in the host's undo list. This one has the same text as the
        /// Publish as DWF menu entry.
        /// </summary>
        public const string STR_UndoName_ExportToDWF = "Publish as DWF";
        public const string STR_UndoName_PropsToFile = "Vault Properties to Model";
        /// <summary>
        /// CreateMenu uses this text to name the ribbon panel; the menu labels that follow are the
        /// button texts.
        /// </summary>
        public const string STR_Menu_PanelName = "Vault Link";
        public const string STR_Menu_Properties = "Properties";
        public const string STR_Menu_PropsToFile = "Properties to Model";
        public const string STR_Menu_PropsFromFile = "Properties to Vault";
        public const string STR_Menu_ReferencedDocuments = "Referenced Documents";
        public const string STR_Menu_ShowWhereUsed = "Where Used";
        public const string STR_Menu_PublishDWF = "Publish as DWF";
        public const string STR_Menu_CleanupBackup = "Clean Up Backup";
        public const string STR_Menu_ProjectUpload = "Upload Project";
        public const string STR_Menu_FamilyInspector = "Family Inspector";
        public const string STR_Menu_CreateLocal = "Create Local";
        /// <summary>
        /// These are the titles of the workset-range, workset-choice and families dialogs.
        /// </summary>
        public const string STR_Title_WorksetsRange = "Worksets to Open";
        public const string STR_Title_OpenWorksets = "Specify Worksets";
        public const string STR_Title_Families = "Families";
        /// <summary>
        /// These labels go on the four range radio buttons, in the order of their WorksetRange
        /// values.
        /// </summary>
        public const string STR_Label_WorksetsAll = "All";
        public const string STR_Label_WorksetsEditable = "Editable";
        public const string STR_Label_WorksetsLastViewed = "Last Viewed";
        public const string STR_Label_WorksetsSpecify = "Specify...";
        public const string STR_Button_OK = "OK";
        public const string STR_Button_Cancel = "Cancel";
        public const string STR_Button_Close = "Close";
        /// <summary>
        /// These are the column headers of the families list.
        /// </summary>
        public const string STR_Column_Family = "Family";
        public const string STR_Column_Category = "Category";
        public const string STR_Column_Instances = "Instances";
    }
}
