using InstrumentLib;
using UtilLib;

namespace UGASingleControl
{
    /// <summary>
    /// Base of the tasks that the worker runs on one instrument.
    /// </summary>
    public class CUGATask : CTask
    {
        protected CBaseUGAInstrument _instrument;

        public CUGATask(CBaseUGAInstrument instrument)
        {
            _instrument = instrument;
        }
    }
}
