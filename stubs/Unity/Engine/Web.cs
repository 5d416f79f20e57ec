// Stand-in for UnityEngine.Networking (Unity engine): UnityWebRequest over real HTTP. The request
// is answered within the frame that sends it, so a run is the same however fast the host runs frames.
using System;
using System.Collections.Generic;
using System.Net.Http;

namespace UnityEngine.Networking
{
    public class DownloadHandler { public string text { get; internal set; } }

    public class UnityWebRequestAsyncOperation : AsyncOperation { }

    public class UnityWebRequest : IDisposable
    {
        /// <summary>
        /// A fixed ten-second timeout, where UnityWebRequest has no timeout by default.
        /// </summary>
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        HttpRequestMessage msg;
        public DownloadHandler downloadHandler { get; } = new DownloadHandler();
        public bool isNetworkError { get; private set; }
        public bool isHttpError => responseCode >= 400;
        public long responseCode { get; private set; }

        public static UnityWebRequest Get(string url) => new UnityWebRequest { msg = new HttpRequestMessage(HttpMethod.Get, url) };
        public static UnityWebRequest Post(string url, Dictionary<string, string> formFields)
            => new UnityWebRequest { msg = new HttpRequestMessage(HttpMethod.Post, url) { Content = new FormUrlEncodedContent(formFields) } };

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var op = new UnityWebRequestAsyncOperation();
            try
            {
                using var res = client.Send(msg);
                responseCode = (long)res.StatusCode;
                downloadHandler.text = res.Content.ReadAsStringAsync().Result;
            }
            catch (Exception) { isNetworkError = true; }
            op.done = true;
            return op;
        }
        public void Dispose() => msg?.Dispose();
    }
}
