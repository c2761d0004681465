// Stands in for Unity's UnityEngine.Networking.DownloadHandler: the body of a response.
using System.Text;

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        internal byte[] m_Data;

        public byte[] data { get { return m_Data; } }
        public string text { get { return m_Data == null ? null : Encoding.UTF8.GetString(m_Data); } }
        public bool isDone { get; internal set; }
    }
}
