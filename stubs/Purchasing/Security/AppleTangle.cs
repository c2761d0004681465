// Stands in for the project's generated UnityEngine.Purchasing.Security.AppleTangle: no key.
namespace UnityEngine.Purchasing.Security
{
    public static class AppleTangle
    {
        public static byte[] Data()
        {
            return new byte[0];
        }
    }
}
