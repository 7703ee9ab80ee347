/*
 * A task that asks the instrument held by its base to set the heater to the state given at
 * construction. It returns the instrument's result, or false when there is no instrument.
 */
using InstrumentLib;

namespace UGASingleControl
{
    internal class CUGASetHeaterStateTask : CUGATask
    {
        private ComponentState _state;

        public CUGASetHeaterStateTask(CBaseUGAInstrument instrument, ComponentState state)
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

            return _instrument.SetHeaterState(_state);
        }
    }
}
