/*
 * Holds one string behind a settable property; the private constructor allows creation only inside
 * this class.
 */
namespace SharpRegLib
{
    public class StringWrapper
    {
        private string _str;

        private StringWrapper(string str)
        {
            _str = str;
        }

        public string Str
        {
            get { return _str; }
            set { _str = value; }
        }
    }
}
