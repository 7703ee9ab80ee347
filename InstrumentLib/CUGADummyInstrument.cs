namespace InstrumentLib
{
    /// <summary>
    /// The simulated UGA: it sends nothing down its line, but keeps its settings and component
    /// states in fields. Every call is refused while bSafeShutDown is set or the connector is not
    /// connected; otherwise a Set stores its value, a Query answers what was stored, and the state
    /// calls record the state.
    /// </summary>
    public class CUGADummyInstrument : CBaseUGAInstrument
    {
        public bool bStarted = false;
        public bool bSleeping = false;
        public bool bBaking = false;
        public ComponentState eHeaterState = ComponentState.Off;
        public ComponentState eSVState = ComponentState.Off;

        private string m_strGateway = "";
        private string m_strIP = "";
        private string m_strSubnetMask = "";
        private string m_strLoginName = "";
        private string m_strPassword = "";
        private string m_strSerialNumber = "";
        private PRESSURE_UNITS m_ePressureUnits = PRESSURE_UNITS.TORR;

        public CUGADummyInstrument(CConnector connector) : base(connector)
        {
            eInstrumentType = InstrumentType.UGA;
        }

        private bool IsReady()
        {
            return !bSafeShutDown && Connected;
        }

        private bool Answer(string strStored, out string str)
        {
            bool bReady = IsReady();
            str = bReady ? strStored : "";
            return bReady;
        }

        /// <summary>
        /// Stores the value of a Set or a state call in its field, or refuses it.
        /// </summary>
        private bool Record<T>(ref T stored, T value)
        {
            if (!IsReady())
            {
                return false;
            }
            stored = value;
            return true;
        }

        public override bool Start() { return Record(ref bStarted, true); }
        public override bool Stop() { return Record(ref bStarted, false); }
        public override bool Sleep() { return Record(ref bSleeping, true); }
        public override bool Wake() { return Record(ref bSleeping, false); }
        public override bool BakeOn() { return Record(ref bBaking, true); }
        public override bool BakeOff() { return Record(ref bBaking, false); }
        public override bool SetHeaterState(ComponentState state) { return Record(ref eHeaterState, state); }
        public override bool SetSVState(ComponentState state) { return Record(ref eSVState, state); }

        public override bool QueryGateway(out string str) { return Answer(m_strGateway, out str); }
        public override bool QueryIP(out string str) { return Answer(m_strIP, out str); }
        public override bool QuerySubnetMask(out string str) { return Answer(m_strSubnetMask, out str); }
        public override bool QueryLoginName(out string str) { return Answer(m_strLoginName, out str); }
        public override bool QueryPassword(out string str) { return Answer(m_strPassword, out str); }
        public override bool QueryPressureUnits(out string str) { return Answer(m_ePressureUnits.ToString(), out str); }
        public override bool QuerySerialNumber(out string str) { return Answer(m_strSerialNumber, out str); }

        public override bool SetGateway(string str) { return Record(ref m_strGateway, str); }
        public override bool SetIP(string str) { return Record(ref m_strIP, str); }
        public override bool SetSubnetMask(string str) { return Record(ref m_strSubnetMask, str); }
        public override bool SetLoginName(string str) { return Record(ref m_strLoginName, str); }
        public override bool SetPassword(string str) { return Record(ref m_strPassword, str); }
        public override bool SetPressureUnits(PRESSURE_UNITS units) { return Record(ref m_ePressureUnits, units); }
    }
}
