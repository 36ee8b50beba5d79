// Stand-in for the Windows registry, compiled into the library only off Windows, where
// Microsoft.Win32.Registry throws. It holds no keys, so every lookup answers null, as Windows
// does for a missing key.
namespace Microsoft.Win32
{
    public static class Registry
    {
        public static object GetValue(string keyName, string valueName, object defaultValue)
        {
            return null;
        }
    }
}
