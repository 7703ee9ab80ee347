/*
 * Keeps a float in a binary registry value as the 4 bytes BitConverter produces, in this machine's
 * byte order. On read it rebuilds the float from those bytes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SharpRegLib
{
    class CFloatRegistryObject : CRegistryObject
    {
        private WrapperFloat m_pValue;

        public CFloatRegistryObject(CRegistryKey pKey, string str, ref WrapperFloat pValue) :
            base(pKey, str)
        {
            m_pValue = pValue;
        }

        public override bool Write()
        {
            byte[] bytes = BitConverter.GetBytes(m_pValue.Val);
            List<byte> srcBytes = new List<byte>();
            for (int k = 0; k < bytes.Length; ++k)
            {
                srcBytes.Add(bytes[k]);
            }
            return m_pKey.WriteBinary(m_strName, srcBytes);
        }

        public override bool Read()
        {
            List<byte> srcBytes = new List<byte>();
            bool bRet = m_pKey.ReadBinary(m_strName, ref srcBytes);
            // A failed read leaves the list empty and returns here, so the field keeps its old
            // value. A stored value longer than 4 bytes, such as an 8-byte double, passes this
            // check, and only its first 4 bytes are used.
            if (srcBytes.Count < 4)
            {
                return false;
            }

            byte[] bytes = new byte[4];
            for (int k = 0; k < 4; ++k)
            {
                bytes[k] = srcBytes[k];
            }

            m_pValue.Val = BitConverter.ToSingle(bytes, 0);
            return bRet;
        }
    }
}
