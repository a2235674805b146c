using System;
using Microsoft.Win32;

namespace ICRevitUtils
{
    public class RevitRegistryOptions
    {
        public bool FamilyInspector { get; set; }
        public bool NoUploadOnSave { get; set; }
        public bool NoUploadOnClose { get; set; }

        public void ReadRegOptions()
        {
            RegistryKey Key = null;

            try
            {
                Key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Teldavio\AutoManager Meridian\CurrentVersion\RevitLink");
                if (Key != null)
                {
                    // Value 0 uploads on save; 1 skips the save-time upload and leaves it to the
                    // project upload command; 2 or more skips it and uploads on close.
                    int iUploadOnSave = (int)Key.GetValue("NoUploadOnSave", 0);
                    this.FamilyInspector = (int)Key.GetValue("FamilyInspector", 0) != 0;
                    this.NoUploadOnSave = iUploadOnSave > 0;
                    // NoUploadOnClose is true only when the value is below 2, including 0.
                    this.NoUploadOnClose = iUploadOnSave < 2;
                }
            }
            catch (Exception) { }
            finally { if (Key != null) { Key.Close(); } }
        }
    }
}
