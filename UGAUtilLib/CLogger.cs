namespace UGAUtilLib
{
    /// <summary>
    /// Message log of a control; it has no members of its own.
    /// </summary>
    public class CLogger
    {
    }
}
