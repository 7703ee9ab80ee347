/*
 * Tests the IMultiUGARemote interface of RemoteUGAObj. Slot 0 holds a CUGADummyInstrument whose
 * CConnector opens m_line.PortName, and the test plays the device by writing to and reading from
 * m_line.Far. The slot registry and the RGA command counter are static on RemoteUGAObj, so each
 * test must undo what it sets. Each test gets a fresh fixture from the constructor. Dispose closes
 * the connector, empties slot 0 and then disposes the line, so no instrument outlives its line.
 */
using System;
using System.Diagnostics;
using System.Threading;
using InstrumentLib;
using IPCUGAChannelRemoting;
using UGARemote;
using Xunit;

namespace UGALib.Tests
{
    public class RemoteUGAObjTests : IDisposable
    {
        private CPtyPair m_line = new CPtyPair();
        private CConnector m_connector;
        /// <summary>
        /// Typed as the interface, so every call goes through IMultiUGARemote with the slot index
        /// as its first argument.
        /// </summary>
        private IMultiUGARemote m_remote = new RemoteUGAObj();

        public RemoteUGAObjTests()
        {
            m_connector = new CConnector(m_line.PortName);
            // SetInstrument is static, so any RemoteUGAObj sees this instrument in slot 0,
            // including proxies in other tests.
            RemoteUGAObj.SetInstrument(0, new CUGADummyInstrument(m_connector));
        }

        public void Dispose()
        {
            // Disconnect comes before the slot is emptied and the line is disposed, so the
            // connector never holds a dead line.
            m_connector.Disconnect();
            RemoteUGAObj.SetInstrument(0, null);
            m_line.Dispose();
        }

        [Fact]
        public void ClientTalksToTheInstrumentLine()
        {
            Assert.True(m_remote.Connect(0));
            Assert.True(m_remote.IsConnectedToRGA(0));
            Assert.True(m_remote.CheckDeviceAvailability(0));
            Assert.True(m_remote.IsValid(0));
            Assert.True(m_remote.GetDsr(0));

            Assert.True(m_remote.SendAsciiString(0, "FL?"));
            // Reading up to "\r" gives "FL?", and afterwards no bytes remain, so exactly "FL?\r"
            // went out.
            Assert.Equal("FL?", m_line.Far.ReadTo("\r"));
            Assert.Equal(0, m_line.Far.BytesToRead);

            string str = "";
            // Two replies arrive in one write, one ending in "\r\n" and one in "\r". Each
            // GetAsciiString returns one reply without its line end.
            m_line.Far.Write("1.5E-6\r\n7\r");
            Assert.True(m_remote.GetAsciiString(0, ref str, 1000));
            Assert.Equal("1.5E-6", str);
            Assert.True(m_remote.GetAsciiString(0, ref str, 1000));
            Assert.Equal("7", str);

            int n, nc = 0;
            m_line.Far.Write("12345");
            Assert.True(m_remote.WaitAndGetInBufferCount(0, 5, ref nc, 1000));
            Assert.Equal(5, nc);
            Assert.True(m_remote.GetInBufferCount(0, out n));
            Assert.Equal(5, n);
            Stopwatch watch = Stopwatch.StartNew();
            // With 5 bytes pending, a wait for 6 must fail at its 200 ms timeout. The range checks
            // that it really waited and did not hang.
            Assert.False(m_remote.WaitAndGetInBufferCount(0, 6, ref nc, 200));
            Assert.InRange(watch.ElapsedMilliseconds, 200, 2000);
            // FlushInBuffer returns the number of bytes it discarded, here 5, and the next count
            // is 0.
            Assert.Equal(5, m_remote.FlushInBuffer(0));
            Assert.True(m_remote.GetInBufferCount(0, out n));
            Assert.Equal(0, n);

            int current = 0;
            m_line.Far.Write(BitConverter.GetBytes(-123456), 0, 4);
            // A zero timeout fails even though the four bytes were written. They stay buffered,
            // and the 1000 ms call then reads them as -123456.
            Assert.False(m_remote.GetSinglePoint(0, ref current, 0));
            Assert.True(m_remote.GetSinglePoint(0, ref current, 1000));
            Assert.Equal(-123456, current);

            char[] arr = new char[4];
            m_line.Far.Write("abc");
            // Asking for 5 bytes when only 3 are buffered fails without consuming them, so the
            // next call for 3 still gets "abc". The last read for 1 byte fails and leaves an error
            // message.
            Assert.False(m_remote.ReadBytes(0, 5, ref arr));
            Assert.True(m_remote.ReadBytes(0, 3, ref arr));
            Assert.Equal("abc", new string(arr, 0, 3));
            Assert.False(m_remote.ReadBytes(0, 1, ref arr));
            Assert.True(m_remote.GetErrorMessage(0, ref str));
            Assert.NotEmpty(str);

            Assert.True(m_remote.Disconnect(0));
            Assert.False(m_remote.IsConnectedToRGA(0));
        }

        [Fact]
        public void WaitLineDisconnectionEndsByShakeOrByClosing()
        {
            Assert.True(m_remote.Connect(0));
            foreach (bool bShake in new[] { true, false })
            {
                // bResult starts as the opposite of the expected value, so the Equal check passes
                // only if the waiter really wrote its result.
                bool bResult = !bShake;
                Thread waiter = new Thread(() => bResult = m_remote.WaitLineDisconnection(0));
                waiter.Start();
                // Failing to join within 300 ms proves that WaitLineDisconnection blocks.
                Assert.False(waiter.Join(300));
                if (bShake)
                {
                    // A shake ends the wait with true. Closing the connector on the second pass
                    // ends it with false.
                    m_remote.ShakeMonitor(0);
                }
                else
                {
                    m_connector.Disconnect();
                }
                Assert.True(waiter.Join(2000));
                Assert.Equal(!bShake, bResult);
            }
            // After the connector was closed in the loop, slot 0 is no longer valid.
            Assert.False(m_remote.IsValid(0));
        }

        [Fact]
        public void EmptyOrUnconnectedSlotsAreNotAvailable()
        {
            // Slot 1 is empty, and slot 2 holds an instrument without a connector. Both count as
            // unconnected and unavailable.
            RemoteUGAObj.SetInstrument(1, null);
            RemoteUGAObj.SetInstrument(2, new CUGADummyInstrument(null));
            foreach (int ind in new[] { 1, 2 })
            {
                Assert.False(m_remote.IsConnectedToRGA(ind));
                Assert.False(m_remote.CheckDeviceAvailability(ind));
            }
            // ShakeMonitor on an empty slot must return without throwing. Slot 2 is then cleared
            // because the registry is static.
            m_remote.ShakeMonitor(1);
            RemoteUGAObj.SetInstrument(2, null);

            // An occupied connector makes slot 0 unavailable even though it is set.
            m_connector.bOccupied = true;
            Assert.False(m_remote.CheckDeviceAvailability(0));
        }

        [Fact]
        public void RGAWaitBlocksUntilTheLastCommandEndsOrRelease()
        {
            // The counter is static, so it is reset first in case another test left commands open.
            RemoteUGAObj.ReleaseAllCommands();
            RemoteUGAObj.BeginRGACommand();
            RemoteUGAObj.BeginRGACommand();
            Thread waiter = new Thread(RemoteUGAObj.WaitForRGACommandsToComplete);
            waiter.Start();
            RemoteUGAObj.EndRGACommand();
            // Two begins need two ends. After one end the waiter is still blocked.
            Assert.False(waiter.Join(300));
            RemoteUGAObj.EndRGACommand();
            Assert.True(waiter.Join(2000));

            RemoteUGAObj.BeginRGACommand();
            waiter = new Thread(RemoteUGAObj.WaitForRGACommandsToComplete);
            waiter.Start();
            Assert.False(waiter.Join(300));
            // ReleaseAllCommands frees the waiter while one command is still counted.
            RemoteUGAObj.ReleaseAllCommands();
            Assert.True(waiter.Join(2000));
        }
    }
}
