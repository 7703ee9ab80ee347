/*
 * Defines a two-value enum naming active and non-active colour sets. The enum itself uses none of
 * the imported namespaces.
 */
using System.Threading;
using System.Windows.Forms;
using System.Timers;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Http;
using InstrumentLib;
using Timer = System.Windows.Forms.Timer;
using IPCUGAChannelRemoting;
using System.Drawing.Imaging;

namespace UGASingleControl
{
    public enum ColorScheme {ActiveColors, NonActiveColors};
}
