/*
 * Maps a bool field onto a DWORD registry value. It stores 1 or 0 and reads back true for any
 * nonzero number.
 */
namespace SharpRegLib
{
    public class CBoolRegistryObject : CRegistryObject
    {
        private WrapperBool m_pValue;

        public CBoolRegistryObject(CRegistryKey pKey, string str, ref WrapperBool pValue) : 
            base(pKey, str)
		{
			m_pValue = pValue;
		}

        public override bool Write()
        {
            ushort value = m_pValue.Val ? (ushort)1 : (ushort)0;
		    return m_pKey.WriteWord(m_strName, value);
        }

        public override bool Read()
        {
            ushort Value;
            bool bRet = m_pKey.ReadWord(m_strName, out Value);
            // This runs even when the read fails; ReadWord then leaves Value at 0, so the field
            // becomes false.
            m_pValue.Val = Value > 0;
            return bRet;
        }
    }
}
