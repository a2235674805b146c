using System;
using System.Collections.Generic;
using BlueCieloECM.InnoCielo.Interop.AMLink;

namespace ICRevitUtils.ICRevitLink
{
    /// <summary>
    /// The vault's reference types for the flags of one RefTypeCode mask. Reference reads and updates
    /// given RawType touch only references of these types.
    /// </summary>
    internal class RefTypeList : IDisposable
    {
        private ComObject<AMLinkRefTypeCollection> m_refTypes;
        private Dictionary<RefTypeCode, AMLinkRefType> m_byCode = new Dictionary<RefTypeCode, AMLinkRefType>();

        public RefTypeList(ComObject<IAMLinkWorkSpace11> workSpace, RefTypeCode mask)
        {
            m_refTypes = new ComObject<AMLinkRefTypeCollection>(
                workSpace.RawType.CreateAMLinkObject(amlinkObjectType.amlinkObjectRefTypeColl) as AMLinkRefTypeCollection);

            foreach (RefTypeCode code in Enum.GetValues(typeof(RefTypeCode)))
            {
                // Only the single flags name a reference type; None and the categories do not.
                bool singleFlag = code != RefTypeCode.None && ((int)code & ((int)code - 1)) == 0;
                if (singleFlag && (mask & code) == code)
                {
                    AMLinkRefType refType = workSpace.RawType.GetRefTypeByName(code.ToString());
                    m_byCode[code] = refType;
                    m_refTypes.RawType.Add(refType);
                }
            }
        }

        public AMLinkRefTypeCollection RawType
        {
            get { return m_refTypes.RawType; }
        }

        /// <summary>
        /// The vault's reference type for one flag of the mask, or null when the mask lacks it.
        /// </summary>
        public AMLinkRefType GetRefType(RefTypeCode code)
        {
            AMLinkRefType refType = null;
            m_byCode.TryGetValue(code, out refType);
            return refType;
        }

        public void Dispose()
        {
            m_refTypes.Dispose();
        }
    }
}
