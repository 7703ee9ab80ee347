using System.Collections;
using System.Collections.Generic;

namespace InstrumentLib
{
    /// <summary>
    /// Every connector made in this process; each CConnector adds itself when it is made.
    /// </summary>
    public class CInstrumentPool : IEnumerable
    {
        private static CInstrumentPool m_instance = new CInstrumentPool();
        private List<CConnector> m_connectorList = new List<CConnector>();

        public static CInstrumentPool Instance { get { return m_instance; } }

        internal void Add(CConnector connector)
        {
            lock (m_connectorList)
            {
                m_connectorList.Add(connector);
            }
        }

        /// <summary>
        /// Enumerates a copy, so connectors made meanwhile do not break the enumeration.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            lock (m_connectorList)
            {
                return new List<CConnector>(m_connectorList).GetEnumerator();
            }
        }
    }
}
