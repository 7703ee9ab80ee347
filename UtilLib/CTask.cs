namespace UtilLib
{
    /// <summary>
    /// A unit of work for a worker thread. A plain task does nothing and succeeds; derived tasks
    /// override Execute.
    /// </summary>
    public class CTask
    {
        public virtual bool Execute()
        {
            return true;
        }
    }
}
