/*
 * The base type for value bindings: it holds the owning key and the value name. Its Read and Write
 * return false unless a subclass overrides them, so an instance of the base type makes its key's
 * Read and Write report failure.
 */
namespace SharpRegLib
{
    public class CRegistryObject
    {
        protected string m_strName;
        protected CRegistryKey m_pKey;

        public CRegistryObject(CRegistryKey pKey, string strName)
        {
            m_pKey = pKey;
            m_strName = strName;
        }

        public virtual bool Read()
        {
            return false;
        }

        public virtual bool Write()
        {
            return false;
        }
    }
}
