namespace UGAUtilLib
{
    /// <summary>
    /// Settings shared by the whole program.
    /// </summary>
    public class CGlobalSettings
    {
        private static CGlobalSettings m_instance = new CGlobalSettings();

        public bool bEnableRGADocking = false;

        public static CGlobalSettings Instance { get { return m_instance; } }
    }
}
