/*
 * A task that asks the instrument held by its base to set the sample valve to the given state. It
 * returns the instrument's result, or false when there is no instrument.
 */
using InstrumentLib;

namespace UGASingleControl
{
    internal class CUGASetSampleValveTask : CUGATask
    {
        private ComponentState _state;

        public CUGASetSampleValveTask(CBaseUGAInstrument instrument, ComponentState state)
            : base(instrument)
        {
            _state = state;
        }

        public override bool Execute()
        {
            if (_instrument == null)
            {
                return false;   
            }

            return _instrument.SetSVState(_state);
        }
    }
}
