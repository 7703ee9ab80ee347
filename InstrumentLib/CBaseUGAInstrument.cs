namespace InstrumentLib
{
    /// <summary>
    /// An instrument on one connector. The instrument calls return false when the instrument
    /// refuses or fails them.
    /// </summary>
    public abstract class CBaseUGAInstrument
    {
        private CConnector m_connector;
        public InstrumentType eInstrumentType;
        /// <summary>
        /// Set when the instrument is being shut down; its calls are refused from then on.
        /// </summary>
        public bool bSafeShutDown = false;

        /// <summary>
        /// An instrument may be made with no connector; RemoteUGAObj counts it as not connected.
        /// </summary>
        public CBaseUGAInstrument(CConnector connector)
        {
            m_connector = connector;
            if (connector != null)
            {
                connector.instrument = this;
            }
        }

        public CConnector Connector { get { return m_connector; } }

        public bool Connected { get { return m_connector.bConnected; } }

        public bool Disconnect()
        {
            return m_connector.Disconnect();
        }

        public abstract bool Start();
        public abstract bool Stop();
        public abstract bool Sleep();
        public abstract bool Wake();
        public abstract bool BakeOn();
        public abstract bool BakeOff();
        public abstract bool SetHeaterState(ComponentState state);
        public abstract bool SetSVState(ComponentState state);

        public abstract bool QueryGateway(out string str);
        public abstract bool QueryIP(out string str);
        public abstract bool QuerySubnetMask(out string str);
        public abstract bool QueryLoginName(out string str);
        public abstract bool QueryPassword(out string str);
        public abstract bool QueryPressureUnits(out string str);
        public abstract bool QuerySerialNumber(out string str);

        public abstract bool SetGateway(string str);
        public abstract bool SetIP(string str);
        public abstract bool SetSubnetMask(string str);
        public abstract bool SetLoginName(string str);
        public abstract bool SetPassword(string str);
        public abstract bool SetPressureUnits(PRESSURE_UNITS units);
    }
}
