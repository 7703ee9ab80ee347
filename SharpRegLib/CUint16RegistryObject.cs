/*
 * Binds a ushort field to a value of its key through WriteWord and ReadWord, which store it as a
 * 32-bit DWORD.
 */
namespace SharpRegLib
{
    public class CUint16RegistryObject : CRegistryObject
    {
        private WrapperUInt16 m_pValue;

        public CUint16RegistryObject(CRegistryKey pKey, string str, ref WrapperUInt16 pValue) :
            base(pKey, str)
        {
            m_pValue = pValue;
        }

        public override bool Write()
        {
            return m_pKey.WriteWord(m_strName, m_pValue.Val);
        }

        public override bool Read()
        {
            ushort Value;
            bool bRet = m_pKey.ReadWord(m_strName, out Value);
            // This is set even on failure, so a missing or out-of-range value makes the field 0.
            m_pValue.Val = Value;
            return bRet;
        }
    }
}
