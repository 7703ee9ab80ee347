using System.Windows;
using System.Windows.Forms;
using CylaLin;
using ZedGraph;
using IPCUGAData;


namespace UGASingleControl
{
    /// <summary>
    /// Holds no data or behaviour as written.
    /// </summary>
    internal class CSnapShotState
    {
    }
      
}
