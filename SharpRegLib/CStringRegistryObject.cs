/*
 * Binds a StringBuilder to a string value. It writes the builder's current text, and on read it
 * refills the same builder in place.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SharpRegLib
{
    class CStringRegistryObject : CRegistryObject
    {
        public StringBuilder m_strValue;

        public CStringRegistryObject(CRegistryKey pKey, string str, ref StringBuilder strValue) :
            base(pKey, str)
        {
            m_strValue = strValue;
        }

        public override bool Write()
        {
            return m_pKey.WriteString(m_strName, m_strValue.ToString());
        }

        public override bool Read()
        {
            string Value = "";
            bool bRet = m_pKey.ReadString(m_strName, out Value);

            // The builder is cleared and refilled rather than replaced so the caller's reference
            // sees the new text. A failed read leaves it empty, because ReadString then returns
            // "".
            m_strValue.Remove(0, m_strValue.Length);
            m_strValue.Append(Value);
            return bRet;
        }
    }
}
