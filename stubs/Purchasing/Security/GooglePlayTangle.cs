// Stands in for the project's generated UnityEngine.Purchasing.Security.GooglePlayTangle: no key.
namespace UnityEngine.Purchasing.Security
{
    public static class GooglePlayTangle
    {
        public static byte[] Data()
        {
            return new byte[0];
        }
    }
}
