/*
 * Holds one property definition that pairs an application name, table name and display name with a
 * sync direction, order and hidden flag.
 */
using BlueCieloECM.InnoCielo.Interop.BCPropStorage;

namespace ICRevitUtils
{
    public class MultiPropertyDef
    {
        public MultiPropertyDef()
        {
            UpdateDir = bcpsPropertyDirection.bcpsPropDirGetFromECM;
            Order = -1;
            Hidden = false;
        }

        public string AppName { get; set; }
        public string TblName { get; set; }
        public string DispName { get; set; }
        public bcpsPropertyDirection UpdateDir { get; set; }
        public int Order { get; set; }
        public bool Hidden { get; set; }

        /// <summary>
        /// Unlike the constructor, this requires the direction; order and hidden default to the
        /// constructor's -1 and false.
        /// </summary>
        public static MultiPropertyDef CreateInstance(string appName, string tblName, string dspName, bcpsPropertyDirection updateDir, int order = -1, bool hidden = false)
        {
            return new MultiPropertyDef { AppName = appName, TblName = tblName, DispName = dspName, UpdateDir = updateDir, Order = order, Hidden = hidden };
        }
    }
}
