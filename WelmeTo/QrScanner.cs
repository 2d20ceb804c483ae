/*
 * An empty class with only a parameterless constructor and no state.
 */
using Xamarin.Forms;

namespace  WelmeTo
{
    class QrScanner
    {
        public QrScanner()
        { }
    }
}
