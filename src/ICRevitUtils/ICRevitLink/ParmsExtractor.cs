using System;
using System.Collections;
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace ICRevitUtils.ICRevitLink
{
    /// <summary>
    /// Finds element parameters by name.
    /// </summary>
    public static class ParmsExtractor
    {
        /// <summary>
        /// The element's parameters of that name, or null for none.
        /// </summary>
        public static IList<Parameter> GetFromElement(Element element, string paramName)
        {
            if (element == null)
            {
                return null;
            }
            IList<Parameter> found = element.GetParameters(paramName);
            return found.Count > 0 ? found : null;
        }

        /// <summary>
        /// The parameters of that name of the first element whose name, as the name taker gives it,
        /// is objName (case-insensitive), or null for none.
        /// </summary>
        public static IList<Parameter> GetFromEnumerator(IEnumerator iter, ObjectNameTaker nameTaker, string objName, string paramName)
        {
            iter.Reset();
            while (iter.MoveNext())
            {
                if (string.Compare(nameTaker(iter.Current), objName, true) == 0)
                {
                    return GetFromElement(iter.Current as Element, paramName);
                }
            }
            return null;
        }
    }
}
