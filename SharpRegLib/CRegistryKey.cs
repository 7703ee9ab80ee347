/*
 * Models one registry key as a node in a tree; each node holds a hive, a backslash path under it,
 * the values bound to typed fields, and its child keys. Bind registers one registry object per
 * value name. Write and Read then visit the node's values in binding order and then recurse into
 * its children, so one call on the root saves or loads the whole tree. Each typed read or write
 * method opens the key again from the hive and acts on a single value. Failures return false and
 * leave text in m_strErrorMessage, which the next success overwrites.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Microsoft.Win32;

namespace SharpRegLib
{
    public class CRegistryKey
    {
        /// <summary>
        /// This is the full path below the hive. For example, a child "Window" of a key at
        /// "Software\App" gets "Software\App\Window".
        /// </summary>
        protected string m_strPath;
        /// <summary>
        /// This is the hive root, copied from the parent, so every key in one tree opens its path
        /// under the same hive.
        /// </summary>
        protected RegistryKey m_hiveKey;
        /// <summary>
        /// Holds the text of the last failure; after a success it is "" (or null after ReadDword).
        /// </summary>
        protected string m_strErrorMessage;

        /// <summary>
        /// Children are added by the child constructor; Read and Write recurse into them after this
        /// key's own values.
        /// </summary>
        private List<CRegistryKey> m_subKeyList = new List<CRegistryKey>();
        /// <summary>
        /// Holds one entry per Bind call, in call order. Binding the same name twice adds two
        /// entries, and both are read and written.
        /// </summary>
        private List<CRegistryObject> m_valueList = new List<CRegistryObject>();

        public CRegistryKey(RegistryKey hiveKey, string strPath)
        {
            m_hiveKey = hiveKey;
            m_strPath = strPath;
            m_strErrorMessage = "";
        }

        /// <summary>
        /// Builds a child key: it joins the paths with a backslash and registers itself with the
        /// parent, so constructing it is enough for the parent's Read and Write to reach it. The
        /// parent must not be null.
        /// </summary>
        public CRegistryKey(CRegistryKey parent, string strPath)
        {
            m_strErrorMessage = "";

            m_hiveKey = parent.m_hiveKey;
            m_strPath = parent.m_strPath + "\\" + strPath;
            parent.AddChild(this);
        }

        /// <summary>
        /// There is no duplicate check. The child constructor already calls this, so calling it
        /// again for that child makes the child be read and written twice per pass.
        /// </summary>
        public void AddChild(CRegistryKey pKey)
        {
            m_subKeyList.Add(pKey);
        }

        /// <summary>
        /// The registry object keeps the caller's wrapper, so Write saves whatever Val holds at
        /// that moment and Read stores into that same wrapper. Nothing touches the registry until
        /// Write or Read runs.
        /// </summary>
        public void Bind(string key, ref WrapperUInt16 pu16)
        {
            m_valueList.Add(new CUint16RegistryObject(this, key, ref pu16));
        }

        public void Bind(string key, ref WrapperUInt32 pu32)
        {
            m_valueList.Add(new CDWordRegistryObject(this, key, ref pu32));
        }

        public void Bind(string key, ref WrapperFloat pFloat)
        {
            m_valueList.Add(new CFloatRegistryObject(this, key, ref pFloat));
        }

        public void Bind(string key, ref WrapperDouble pDouble)
        {
            m_valueList.Add(new CDoubleRegistryObject(this, key, ref pDouble));
        }

        /// <summary>
        /// Read replaces the builder's contents in place, so the caller's StringBuilder sees the
        /// loaded text.
        /// </summary>
        public void Bind(string key, ref StringBuilder pStr)
        {
            m_valueList.Add(new CStringRegistryObject(this, key, ref pStr));
        }

        public void Bind(string key, ref WrapperBool pb)
        {
            m_valueList.Add(new CBoolRegistryObject(this, key, ref pb));
        }

        /// <summary>
        /// Every value and every child is attempted even after a failure, and the result is true
        /// only if all of them succeed. The error text reflects only the last operation, so it can
        /// be empty even when this returns false.
        /// </summary>
        public bool Write()
        {
            bool ret = true;

            for (int k = 0; k < m_valueList.Count; ++k)
            {
                if (m_valueList[k].Write() == false)
                {
                    ret = false;
                }
            }

            for (int k = 0; k < m_subKeyList.Count; ++k)
            {
                if (m_subKeyList[k].Write() == false)
                {
                    ret = false;
                }
            }

            return ret;
        }

        /// <summary>
        /// This uses the same order and failure rule as Write: each failed value or child makes the
        /// result false without stopping the pass.
        /// </summary>
        public bool Read()
        {
            bool ret = true;

            for (int k = 0; k < m_valueList.Count; ++k)
            {
                if (m_valueList[k].Read() == false)
                {
                    ret = false;
                }
            }

            for (int k = 0; k < m_subKeyList.Count; ++k)
            {
                if (m_subKeyList[k].Read() == false)
                {
                    ret = false;
                }
            }

            return ret;
        }

        /// <summary>
        /// Every failure path returns with dwValue at 0, and a success leaves the error text null
        /// rather than "".
        /// </summary>
        public bool ReadDword(string szKey, out uint dwValue)
        {
            dwValue = 0;
            object o = null;
            RegistryKey appKey = null;

            try
            {
                // Without the writable flag, OpenSubKey opens the key read-only and returns null
                // when the path does not exist.
                appKey = m_hiveKey.OpenSubKey(m_strPath);

                if (appKey == null)
                {
                    m_strErrorMessage = "Cannot open the specified sub-key:"
                                        + m_strPath;
                    return false;
                }

                // GetValue returns null when no value of this name exists under the key.
                o = appKey.GetValue(szKey);

                if (o == null)
                {
                    m_strErrorMessage = "Cannot open the specified value:"
                                        + szKey;
                    return false;
                }

                // A DWORD comes back as an int, so its high bit reads as the sign; a value stored as
                // text is parsed, and text that is not a number fails the read.
                dwValue = (o is int) ? unchecked((uint)(int)o) : UInt32.Parse(o.ToString());
            }
            catch (Exception e)
            {
                m_strErrorMessage = e.Message;
                return false;
            }
            finally
            {
                if (appKey != null)
                {
                    appKey.Close();
                }
            }

            m_strErrorMessage = null;

            return true;
        }

        public bool WriteDword(string szKey, uint dwData)
        {
            RegistryKey hKey = null;

            try
            {
                // Opened writable, and created when it does not exist yet.
                hKey = m_hiveKey.CreateSubKey(m_strPath);

                if (hKey == null)
                {
                    m_strErrorMessage = "Cannot create/open the specified sub-key:"
                                        + m_strPath;
                    return false;
                }

                // Stored as a DWORD; the registry takes it as an int, with the same 32 bits.
                hKey.SetValue(szKey, unchecked((int)dwData), RegistryValueKind.DWord);
                hKey.Close();
            }
            catch (Exception e)
            {
                m_strErrorMessage = e.Message;
                return false;
            }

            m_strErrorMessage = "";

            return true;
        }

        /// <summary>
        /// A DWORD written by WriteWord comes back as an int, and its decimal text is parsed: a
        /// stored 300 becomes "300" and then 300. A DWORD with its high bit set reads as a negative
        /// int, whose text fails to parse. Value is 0 on every failure.
        /// </summary>
        public bool ReadWord(string szKey, out ushort Value)
        {
            Value = 0;
            Object o = null;
            RegistryKey appKey = null;

            try
            {
                appKey = m_hiveKey.OpenSubKey(m_strPath);

                if (appKey == null)
                {
                    m_strErrorMessage = "Cannot open the specified sub-key:"
                                        + m_strPath;
                    return false;
                }

                o = appKey.GetValue(szKey);

                if (o == null)
                {
                    m_strErrorMessage = "Cannot open the specified value:"
                                        + szKey;
                    return false;
                }

                // Stored values above 65535 or non-numeric text fail the read.
                Value = UInt16.Parse(o.ToString());
            }
            catch (Exception e)
            {
                m_strErrorMessage = e.Message;
                return false;
            }
            finally
            {
                if (appKey != null)
                {
                    appKey.Close();
                }
            }

            m_strErrorMessage = "";
            return true;
        }

        /// <summary>
        /// The registry has no 16-bit value kind, so the ushort is stored as a 32-bit DWORD;
        /// ReadDword can also read it.
        /// </summary>
        public bool WriteWord(string szKey, ushort Data)
        {
            RegistryKey hKey = null;

            try
            {
                hKey = m_hiveKey.CreateSubKey(m_strPath);

                if (hKey == null)
                {
                    m_strErrorMessage = "Cannot create/open the specified sub-key:"
                                        + m_strPath;
                    return false;
                }

                hKey.SetValue(szKey, Data, RegistryValueKind.DWord);
                hKey.Close();
            }
            catch (Exception e)
            {
                m_strErrorMessage = e.Message;
                return false;
            }

            m_strErrorMessage = "";

            return true;
        }

        /// <summary>
        /// Any stored kind is accepted and converted with ToString, so a DWORD of 5 reads as "5".
        /// strValue stays "" on every failure.
        /// </summary>
        public bool ReadString(string szKey, out string strValue)
        {
            Object o = null;
            RegistryKey hKey = null;
            strValue = "";

            try
            {
                hKey = m_hiveKey.OpenSubKey(m_strPath);

                if (hKey == null)
                {
                    m_strErrorMessage = "Cannot open the specified sub-key:"
                                        + m_strPath;
                    return false;
                }

                o = hKey.GetValue(szKey);

                if (o == null)
                {
                    m_strErrorMessage = "Cannot open the specified value:"
                                        + szKey;
                    return false;
                }
            }
            catch (Exception e)
            {
                m_strErrorMessage = e.Message;
                return false;
            }
            finally
            {
                if (hKey != null)
                {
                    hKey.Close();
                }
            }

            m_strErrorMessage = "";
            strValue = o.ToString();
            return true;
        }

        public bool WriteString(string szKey, string strData)
        {
            RegistryKey hKey = null;

            try
            {
                hKey = m_hiveKey.CreateSubKey(m_strPath);

                if (hKey == null)
                {
                    m_strErrorMessage = "Cannot create/open the specified sub-key:"
                                        + m_strPath;
                    return false;
                }

                // Without an explicit kind, a string is stored as REG_SZ, replacing any existing
                // value of that name whatever its kind.
                hKey.SetValue(szKey, strData);
                hKey.Close();
            }
            catch (Exception e)
            {
                m_strErrorMessage = e.Message;
                return false;
            }

            m_strErrorMessage = "";

            return true;
        }

        /// <summary>
        /// The bytes are appended to lstByte, which is not cleared first, so callers pass an empty
        /// list. On failure the list is left unchanged.
        /// </summary>
        public bool ReadBinary(string szKey, ref List<byte> lstByte)
        {
            Object o = null;
            RegistryKey hKey = null;
            byte[] bytes = null;

            try
            {
                hKey = m_hiveKey.OpenSubKey(m_strPath);

                if (hKey == null)
                {
                    m_strErrorMessage = "Cannot open the specified sub-key:"
                                        + m_strPath;
                    return false;
                }

                o = hKey.GetValue(szKey);

                if (o == null)
                {
                    m_strErrorMessage = "Cannot open the specified value:"
                                        + szKey;
                    return false;
                }

                // A stored value that is not REG_BINARY fails the read.
                bytes = (byte[])o;
            }
            catch (Exception e)
            {
                m_strErrorMessage = e.Message;
                return false;
            }
            finally
            {
                if (hKey != null)
                {
                    hKey.Close();
                }
            }

            m_strErrorMessage = "";

            for (int k = 0; k < bytes.Length; ++k)
            {
                lstByte.Add(bytes[k]);
            }

            return true;
        }

        /// <summary>
        /// The list is copied into an array; SetValue without a kind stores a byte array as
        /// REG_BINARY. An empty list writes a zero-length value.
        /// </summary>
        public bool WriteBinary(string szKey, List<byte> lstByte)
        {
            RegistryKey hKey = null;

            try
            {
                hKey = m_hiveKey.CreateSubKey(m_strPath);

                if (hKey == null)
                {
                    m_strErrorMessage = "Cannot create/open the specified sub-key:"
                                        + m_strPath;
                    return false;
                }

                byte[] bytes = new byte[lstByte.Count];
                for (int k = 0; k < lstByte.Count; ++k)
                {
                    bytes[k] = lstByte[k];
                }

                hKey.SetValue(szKey, bytes);
                hKey.Close();
            }
            catch (Exception e)
            {
                m_strErrorMessage = e.Message;
                return false;
            }

            m_strErrorMessage = "";

            return true;
        }

        /// <summary>
        /// Ignores this key's own hive and path and looks up the value named by the arguments
        /// instead. It returns the .NET type of the stored data, for example int for a DWORD,
        /// string for REG_SZ and byte[] for binary. On failure it returns null and records the
        /// error text.
        /// </summary>
        public Type GetValueType(RegistryKey hiveKey, string strSubKey, string strValue)
        {
            RegistryKey appKey = null;
            Object o = null;

            try
            {
                appKey = hiveKey.OpenSubKey(strSubKey);

                if (appKey == null)
                {
                    m_strErrorMessage = "Cannot open the specified sub-key:"
                                        + strSubKey;
                    return null;
                }

                o = appKey.GetValue(strValue);

                if (o == null)
                {
                    m_strErrorMessage = "Cannot retrieve the type of the specified value:"
                                        + strValue;
                    return null;
                }
            }
            catch (Exception e)
            {
                m_strErrorMessage = e.Message;
                return null;
            }
            finally
            {
                if (appKey != null)
                {
                    appKey.Close();
                }
            }

            m_strErrorMessage = "";

            return o.GetType();
        }

        /// <summary>
        /// Returns the text from the most recent read or write on this key; after a success it is
        /// "" (or null after ReadDword).
        /// </summary>
        public string GetErrorMessage()
        {
            return m_strErrorMessage;
        }
    }
}
