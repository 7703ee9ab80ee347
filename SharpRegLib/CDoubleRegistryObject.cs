/*
 * Keeps a double in a binary registry value as the 8 bytes BitConverter produces, in this
 * machine's byte order. On read it rebuilds the double from those bytes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SharpRegLib
{
    class CDoubleRegistryObject : CRegistryObject
    {
        private WrapperDouble m_pValue;

        public CDoubleRegistryObject(CRegistryKey pKey, string str, ref WrapperDouble pValue) :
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
            // value. A stored value longer than 8 bytes passes this check, and only its first 8
            // bytes are used.
            if (srcBytes.Count < 8)
            {
                return false;
            }

            byte[] bytes = new byte[8];
            for (int k = 0; k < 8; ++k)
            {
                bytes[k] = srcBytes[k];
            }

            m_pValue.Val = BitConverter.ToDouble(bytes, 0);
            return bRet;
        }
    }
}
