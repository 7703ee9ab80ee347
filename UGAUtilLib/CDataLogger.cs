namespace UGAUtilLib
{
    /// <summary>
    /// Data log of a control; it has no members of its own.
    /// </summary>
    public class CDataLogger
    {
    }
}
