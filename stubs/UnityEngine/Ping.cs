// Stands in for Unity's UnityEngine.Ping: a real ICMP echo through System.Net.NetworkInformation, answered at once,
// so the game's own timeout, counted in frames, never outruns a reply.
using System.Net.NetworkInformation;

namespace UnityEngine
{
    public sealed class Ping
    {
        private bool m_Done;
        private int m_Time = -1;

        public Ping(string address)
        {
            try
            {
                using (System.Net.NetworkInformation.Ping p = new System.Net.NetworkInformation.Ping())
                {
                    PingReply reply = p.Send(address, 1000);
                    if (reply.Status == IPStatus.Success)
                    {
                        m_Time = (int)reply.RoundtripTime;
                        m_Done = true;
                    }
                }
            }
            catch (System.Exception)
            {
            }
        }

        public bool isDone { get { return m_Done; } }
        public int time { get { return m_Time; } }

    }
}
