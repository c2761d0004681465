// Stands in for Unity's UnityEngine.Networking.UnityWebRequest: real HTTP through System.Net.Http.
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress = 0, Success = 1, ConnectionError = 2, ProtocolError = 3, DataProcessingError = 4 }

        /// <summary>
        /// Every request here gives up after 30 seconds and ends as a connection error; a
        /// UnityWebRequest has no timeout unless its timeout property is set.
        /// </summary>
        internal static readonly HttpClient s_Client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        private readonly byte[] m_Upload;

        public string url { get; set; }
        public string method { get; set; }
        public DownloadHandler downloadHandler { get; set; } = new DownloadHandler();
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public Result result { get; private set; }
        public bool isDone { get; private set; }
        public bool isNetworkError { get { return result == Result.ConnectionError; } }

        public UnityWebRequest(string url, string method, byte[] upload)
        {
            this.url = url;
            this.method = method;
            m_Upload = upload;
        }

        public static UnityWebRequest Get(string uri) { return new UnityWebRequest(uri, "GET", null); }
        public static UnityWebRequest Put(string uri, byte[] bodyData) { return new UnityWebRequest(uri, "PUT", bodyData); }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            UnityWebRequestAsyncOperation op = new UnityWebRequestAsyncOperation { webRequest = this };
            // The request runs on a thread-pool thread, so the result fields and isDone change off
            // the main thread, unlike Unity, which updates them during its frame loop.
            Task.Run(async () =>
            {
                try
                {
                    HttpRequestMessage msg = new HttpRequestMessage(new HttpMethod(method), url);
                    if (m_Upload != null)
                    {
                        msg.Content = new ByteArrayContent(m_Upload);
                    }
                    HttpResponseMessage response = await s_Client.SendAsync(msg);
                    responseCode = (long)response.StatusCode;
                    downloadHandler.m_Data = await response.Content.ReadAsByteArrayAsync();
                    result = response.IsSuccessStatusCode ? Result.Success : Result.ProtocolError;
                    error = response.IsSuccessStatusCode ? null : "HTTP/1.1 " + responseCode + " " + response.ReasonPhrase;
                }
                catch (Exception e)
                {
                    result = Result.ConnectionError;
                    error = e.GetBaseException().Message;
                }
                downloadHandler.isDone = true;
                isDone = true;
                op._Complete();
            });
            return op;
        }


        public void Dispose() { }
    }
}
