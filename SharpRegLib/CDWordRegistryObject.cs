/*
 * Binds a uint field to a DWORD value of its key, moving it through WriteDword and ReadDword.
 */
namespace SharpRegLib
{
    public class CDWordRegistryObject : CRegistryObject
    {
        private WrapperUInt32 m_pValue;

        public CDWordRegistryObject(CRegistryKey pKey, string str, ref WrapperUInt32 pValue) : 
            base(pKey, str)
        {
            m_pValue = pValue;
        }

        public override bool Write()
        {
            return m_pKey.WriteDword(m_strName, m_pValue.Val);
        }

        public override bool Read()
        {
            uint Value;
            bool bRet = m_pKey.ReadDword(m_strName, out Value);
            // This is assigned even on a failed read, when ReadDword has already set Value to 0,
            // so a missing value resets the field to 0.
            m_pValue.Val = Value;
            return bRet;
        }
    }
}
