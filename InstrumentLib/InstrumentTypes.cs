/*
 * Enumerations naming connector and instrument kinds, component states and pressure units.
 */
namespace InstrumentLib
{
    public enum ConnectorType { Serial };

    public enum InstrumentType { UGA, Cencorr };

    public enum ComponentState { Off, On };

    public enum PRESSURE_UNITS { TORR, PA, KPA, MBAR, ATM };
}
