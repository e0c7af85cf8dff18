// Stands in for the WPF application class CCCT.App, which does not load on Linux: it holds only
// the two static flags that ConfigCard reads.
namespace CCCT
{
    public static class App
    {
        public static bool AllowMaximumDisplayTimeout;

        public static bool AllowNFCSetting;
    }
}
