/*
 * Makes two passes over the model. The first maps every Family's name to its category and reports
 * 50. The second counts each FamilyInstance against its family's entry and reports 100. The filled
 * map is returned.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace ICRevitUtils.ICRevitLink
{
    /// <summary>
    /// Lists the families of a model with their category and how many instances are placed.
    /// </summary>
    public class ICRevitFamilyInspector
    {
        private Document m_revitDoc;

        public ICRevitFamilyInspector(Document revitDoc)
        {
            m_revitDoc = revitDoc;
        }

        public Dictionary<string, FamilyData> InspectFamilies(RunProgress runProgress)
        {
            Dictionary<string, FamilyData> famMap = new Dictionary<string, FamilyData>();
            foreach (Element elem in new FilteredElementCollector(m_revitDoc).OfClass(typeof(Family)).ToElements())
            {
                Family family = elem as Family;
                // A family without a category gets a null m_category.
                famMap[family.Name] = new FamilyData { m_category = family.FamilyCategory?.Name };
            }
            // The callback receives percent values; the first pass counts as half of the work.
            runProgress(50);

            foreach (Element elem in new FilteredElementCollector(m_revitDoc).OfClass(typeof(FamilyInstance)).ToElements())
            {
                FamilyData famData;
                // An instance whose family name is not in the map is skipped.
                if (famMap.TryGetValue((elem as FamilyInstance).Symbol.Family.Name, out famData))
                {
                    ++famData.m_instanceCount;
                }
            }
            runProgress(100);
            return famMap;
        }
    }
}
