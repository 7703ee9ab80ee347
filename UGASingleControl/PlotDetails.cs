/*
 * A plain holder that pairs a plot name with a visibility flag.
 */
namespace UGASingleControl
{
    public class PlotDetails
    {
        public PlotDetails()
        {
        }
        public string Name;
        public bool bView;
    }
}
