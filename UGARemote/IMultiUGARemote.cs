namespace UGARemote
{
    /// <summary>
    /// What a client process (the RGA program) holds of RemoteUGAObj: the calls it makes on the
    /// instrument in slot ind.
    /// </summary>
    public interface IMultiUGARemote
    {
        bool ProbeUGA(int ind);
        bool IsConnectedToRGA(int ind);
        bool CheckDeviceAvailability(int ind);
        bool Connect(int ind);
        bool Disconnect(int ind);
        bool SendAsciiString(int ind, string str);
        bool GetInBufferCount(int ind, out int n);
        bool GetAsciiString(int ind, ref string str, int dwTimeOut);
        int FlushInBuffer(int ind);
        int SendBunchTestCommands(int ind);
        bool WaitAndGetInBufferCount(int ind, int nn, ref int nc, int dwMaxWaitTime);
        bool GetDsr(int ind);
        bool GetSinglePoint(int ind, ref int current, int dwMaxWaitTime);
        bool IsValid(int ind);
        void Lock();
        void Unlock();
        bool WaitLineDisconnection(int ind);
        void ShakeMonitor(int ind);
        bool ReadBytes(int ind, int n, ref char[] arr);
        bool GetErrorMessage(int ind, ref string str);
    }
}
