/*
 * Declares an empty internal class that uses none of the imported namespaces.
 */
using System.Windows;
using System.Windows.Forms;
using CylaLin;
using ZedGraph;


namespace UGASingleControl
{
    internal class CSnapShotState
    {
    }
      
}
