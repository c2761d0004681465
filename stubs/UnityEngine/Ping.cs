// Stands in for Unity's UnityEngine.Ping: a real ICMP echo through System.Net.NetworkInformation; isDone once answered.
using System.Net.NetworkInformation;
using System.Threading.Tasks;

namespace UnityEngine
{
    public sealed class Ping
    {
        private volatile bool m_Done;
        private volatile int m_Time = -1;

        public Ping(string address)
        {
            Task.Run(async () =>
            {
                try
                {
                    using (System.Net.NetworkInformation.Ping p = new System.Net.NetworkInformation.Ping())
                    {
                        PingReply reply = await p.SendPingAsync(address, 5000);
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
            });
        }

        public bool isDone { get { return m_Done; } }
        public int time { get { return m_Time; } }

    }
}
