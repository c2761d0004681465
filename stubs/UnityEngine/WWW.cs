// Stands in for Unity's UnityEngine.WWW: a real HTTP GET through System.Net.Http; a coroutine waits for it.
using System;
using System.Text;
using System.Threading.Tasks;
using UnityEngine.Networking;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        private volatile bool m_Done;
        private byte[] m_Bytes;
        private Texture2D m_Texture;

        public WWW(string url)
        {
            this.url = url;
            Task.Run(async () =>
            {
                try
                {
                    var response = await UnityWebRequest.s_Client.GetAsync(url);
                    m_Bytes = await response.Content.ReadAsByteArrayAsync();
                    if (!response.IsSuccessStatusCode)
                    {
                        error = (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                }
                catch (Exception e)
                {
                    error = e.GetBaseException().Message;
                }
                m_Done = true;
            });
        }

        public string url { get; private set; }
        public string error { get; private set; }
        public bool isDone { get { return m_Done; } }
        /// <summary>
        /// Jumps from 0 to 1 when the request ends; Unity's reports fractions as data arrives.
        /// </summary>
        public float progress { get { return m_Done ? 1f : 0f; } }
        public byte[] bytes { get { return m_Bytes ?? new byte[0]; } }
        public string text { get { return m_Bytes == null ? "" : Encoding.UTF8.GetString(m_Bytes); } }

        // The image's size is read from a PNG header; pixels are not kept.
        public Texture2D texture
        {
            get
            {
                if (m_Texture == null)
                {
                    m_Texture = new Texture2D();
                    byte[] b = bytes;
                    if (b.Length >= 24 && b[0] == 137 && b[1] == 80 && b[2] == 78 && b[3] == 71)
                    {
                        m_Texture.m_Width = (b[16] << 24) | (b[17] << 16) | (b[18] << 8) | b[19];
                        m_Texture.m_Height = (b[20] << 24) | (b[21] << 16) | (b[22] << 8) | b[23];
                    }
                }
                return m_Texture;
            }
        }

        public override bool keepWaiting { get { return !m_Done; } }

        /// <summary>
        /// Does nothing here; Unity's Dispose aborts a request still running.
        /// </summary>
        public void Dispose() { }
    }
}
