namespace UGAUtilLib
{
    /// <summary>
    /// Docking control of the RGA program's window; it has no members of its own.
    /// </summary>
    public class RGADockingControl
    {
    }
}
