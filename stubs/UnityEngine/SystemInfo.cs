// Stands in for Unity's UnityEngine.SystemInfo: a device id that is stable for one save folder.
using System;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier
        {
            get
            {
                byte[] hash = SHA1.HashData(Encoding.UTF8.GetBytes(EngineHost.PersistentDataPath));
                return Convert.ToHexString(hash).ToLowerInvariant();
            }
        }

    }
}
