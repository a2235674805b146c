namespace ICRevitUtils.ICRevitLink
{
    /// <summary>
    /// What the family inspector found of one family.
    /// </summary>
    public class FamilyData
    {
        public string m_category;
        public int m_instanceCount;
    }
}
