/*
 * Round-trips values through CRegistryKey under a scratch key in HKEY_CURRENT_USER, which Dispose
 * deletes as a tree so each test starts without it. A CRegistryKey is built from a hive and path
 * or from a parent CRegistryKey. Values are attached with Bind to wrapper objects or a
 * StringBuilder, and Write or Read on the root carries the child's bound values too. The
 * single-value calls read and write one named value directly. Failures are checked through the
 * false return and the text of GetErrorMessage.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Microsoft.Win32;
using SharpRegLib;
using Xunit;

namespace UGALib.Tests
{
    public class SharpRegLibTests : IDisposable
    {
        private const string strRoot = @"Software\UGALibTests";

        public void Dispose()
        {
            // Passing false keeps the delete from throwing when a test never created the key.
            Registry.CurrentUser.DeleteSubKeyTree(strRoot, false);
        }

        [Fact]
        public void KeyTreeWritesAndReadsEveryBoundType()
        {
            CRegistryKey root = new CRegistryKey(Registry.CurrentUser, strRoot);
            CRegistryKey child = new CRegistryKey(root, "Child");
            // The values sit near their types' limits: 65000 fits a ushort, and 4000000000 exceeds
            // int.MaxValue, so it only survives if it is kept unsigned.
            WrapperUInt16 u16 = new WrapperUInt16 { Val = 65000 };
            WrapperUInt32 u32 = new WrapperUInt32 { Val = 4000000000 };
            WrapperFloat f = new WrapperFloat { Val = 1.25f };
            WrapperDouble d = new WrapperDouble { Val = -3.5e-7 };
            StringBuilder sb = new StringBuilder("COM3");
            WrapperBool b = new WrapperBool { Val = true };
            // Binding by ref ties the key to these objects. The values zeroed after Write come
            // back through Read into the same wrappers and builder.
            child.Bind("u16", ref u16);
            child.Bind("u32", ref u32);
            child.Bind("f", ref f);
            child.Bind("d", ref d);
            child.Bind("str", ref sb);
            child.Bind("b", ref b);

            Assert.True(root.Write());
            // Everything is zeroed before Read, so each Equal below proves that Read reloaded the
            // value.
            u16.Val = 0; u32.Val = 0; f.Val = 0; d.Val = 0; sb.Clear(); b.Val = false;
            Assert.True(root.Read());

            Assert.Equal(65000, u16.Val);
            Assert.Equal(4000000000u, u32.Val);
            Assert.Equal(1.25f, f.Val);
            Assert.Equal(-3.5e-7, d.Val);
            Assert.Equal("COM3", sb.ToString());
            Assert.True(b.Val);

            // An opened key as the hive stays open for every value and child of the tree.
            using (RegistryKey hive = Registry.CurrentUser.OpenSubKey(strRoot, true))
            {
                // This tree starts from an already opened writable RegistryKey instead of a hive
                // root, with a grandchild under it.
                CRegistryKey tree = new CRegistryKey(hive, "Child");
                CRegistryKey grandchild = new CRegistryKey(tree, "Grandchild");
                tree.Bind("u16", ref u16);
                grandchild.Bind("str", ref sb);
                Assert.True(tree.Write());
                Assert.True(tree.Read());
                // The grandchild's string reads back through the shared StringBuilder as the value
                // written under it.
                Assert.Equal("COM3", sb.ToString());
            }
        }

        [Fact]
        public void ReadOnlyHiveFailsWriteAndMissingSubKeyFailsRead()
        {
            // Both start at 1, so the checks at the end show that a failed Read leaves the
            // wrappers untouched.
            WrapperFloat f = new WrapperFloat { Val = 1 };
            WrapperDouble d = new WrapperDouble { Val = 1 };
            // The root is created and closed at once. OpenSubKey without true then gives a
            // read-only handle, which makes every Write fail.
            Registry.CurrentUser.CreateSubKey(strRoot).Close();
            using (RegistryKey hive = Registry.CurrentUser.OpenSubKey(strRoot))
            {
                CRegistryKey keyFloat = new CRegistryKey(hive, "Missing");
                keyFloat.Bind("f", ref f);
                // Both keys name a sub-key that does not exist, so Read fails with a message that
                // ends in the sub-key name.
                CRegistryKey keyDouble = new CRegistryKey(hive, "Missing");
                keyDouble.Bind("d", ref d);

                foreach (CRegistryKey key in new[] { keyFloat, keyDouble })
                {
                    Assert.False(key.Write());
                    Assert.Equal("Cannot write to the registry key.", key.GetErrorMessage());
                    Assert.False(key.Read());
                    Assert.Equal("Cannot open the specified sub-key:Missing", key.GetErrorMessage());
                }
            }
            Assert.Equal(1, f.Val);
            Assert.Equal(1, d.Val);
        }

        [Fact]
        public void SingleValueCallsRoundTripAndReportMissingValues()
        {
            CRegistryKey key = new CRegistryKey(Registry.CurrentUser, strRoot);
            uint dw;
            ushort w;
            string str;
            List<byte> lst = new List<byte>();

            Assert.True(key.WriteDword("dw", 123456789));
            Assert.True(key.ReadDword("dw", out dw));
            Assert.Equal(123456789u, dw);
            Assert.True(key.WriteWord("w", 513));
            Assert.True(key.ReadWord("w", out w));
            Assert.Equal(513, w);
            Assert.True(key.WriteString("s", "Torr"));
            Assert.True(key.ReadString("s", out str));
            Assert.Equal("Torr", str);
            Assert.True(key.WriteBinary("bin", new List<byte> { 1, 2, 255 }));
            Assert.True(key.ReadBinary("bin", ref lst));
            Assert.Equal(new List<byte> { 1, 2, 255 }, lst);
            // GetValueType reports the CLR type of the stored value: byte[] for binary data and
            // string for a string.
            Assert.Equal(typeof(byte[]), key.GetValueType(Registry.CurrentUser, strRoot, "bin"));
            Assert.Equal(typeof(string), key.GetValueType(Registry.CurrentUser, strRoot, "s"));

            using (RegistryKey raw = Registry.CurrentUser.OpenSubKey(strRoot, true))
            {
                // Raw DWord values are written directly to test conversion. -1 is stored as
                // 0xFFFFFFFF and reads back as uint.MaxValue. 70000 exceeds ushort.MaxValue
                // (65535), so ReadWord on it fails.
                raw.SetValue("neg", -1, RegistryValueKind.DWord);
                raw.SetValue("big", 70000, RegistryValueKind.DWord);
            }
            Assert.True(key.ReadDword("neg", out dw));
            Assert.Equal(uint.MaxValue, dw);
            // Reading a string value as a DWord or as binary fails instead of converting.
            Assert.False(key.ReadDword("s", out dw));
            Assert.False(key.ReadWord("big", out w));
            Assert.False(key.ReadBinary("s", ref lst));
            using (RegistryKey hive = Registry.CurrentUser.OpenSubKey("Software"))
            {
                // A value written with WriteWord is reported as int, and GetValueType also works
                // through a read-only hive and a relative path.
                Assert.Equal(typeof(int), key.GetValueType(hive, "UGALibTests", "w"));
                // The hive passed to GetValueType is still usable afterwards.
                Assert.NotNull(hive.OpenSubKey("UGALibTests"));
            }

            Assert.False(key.ReadDword("none", out dw));
            // A missing value gives an error message that names the value.
            Assert.Equal("Cannot open the specified value:none", key.GetErrorMessage());
            Assert.Null(key.GetValueType(Registry.CurrentUser, strRoot, "none"));
            Assert.Equal("Cannot retrieve the type of the specified value:none", key.GetErrorMessage());
        }
    }
}
