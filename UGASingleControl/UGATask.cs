/*
 * Each task class wraps a single instrument command. Execute returns false when _instrument is
 * null, and otherwise returns the bool from Sleep, Wake, Stop, Start, BakeOn or BakeOff.
 * CUGAManualTask is the one exception: it reports success without calling anything.
 */
using InstrumentLib;

namespace UGASingleControl
{
    public class CUGASleepTask : CUGATask
    {
        public CUGASleepTask(CBaseUGAInstrument instrument) : base(instrument)
        { }
        public override bool Execute()
        {
            // A missing instrument is reported as a false result instead of throwing, so the
            // caller only has to check the return value.
            if (_instrument == null)
            {
                return false;
            }

            return _instrument.Sleep();
        }

    }
    class CUGAManualTask:CUGATask
    {
        /// <summary>
        /// With a private constructor, instances can only be created from code inside this class.
        /// </summary>
        private CUGAManualTask(CBaseUGAInstrument instrument):base(instrument)
        { }
        public override bool Execute()
        {
            // Always succeeds and never reads _instrument, so a null instrument still gives true.
            return true;
        }
    }
    class CUGAWakeTask : CUGATask
    {
        public CUGAWakeTask(CBaseUGAInstrument instrument) : base(instrument)
        { }

        public override bool Execute()
        {
            if (_instrument == null)
            {
                return false;
            }

            return _instrument.Wake();
        }
    }
    public class CUGAStopTask : CUGATask
    {
        public CUGAStopTask(CBaseUGAInstrument instrument) : base(instrument)
        { }
        public override bool Execute()
        {
            if (_instrument == null)
            {
                return false;
            }

            return _instrument.Stop();
        }

    }
    public class CUGAStartTask : CUGATask
    {
        public CUGAStartTask(CBaseUGAInstrument instrument):base(instrument)
        { }
        public override bool Execute()
        {
            if (_instrument == null)
            {
                return false;
            }

            return _instrument.Start();
        }

    }
    public class CUGABakeOnTask : CUGATask
    {
        public CUGABakeOnTask(CBaseUGAInstrument instrument) : base(instrument)
        { }
        public override bool Execute()
        {
            // Uses the same null guard as the other tasks. Turning baking on and off are separate
            // task classes, each making one call.
            if (_instrument == null)
            {
                return false;
            }

            return _instrument.BakeOn();
        }

    }
    public class CUGABakeOffTask : CUGATask
    {
        public CUGABakeOffTask(CBaseUGAInstrument instrument) : base(instrument)
        { }
        public override bool Execute()
        {
            if (_instrument == null)
            {
                return false;
            }

            return _instrument.BakeOff();
        }

    }
}
