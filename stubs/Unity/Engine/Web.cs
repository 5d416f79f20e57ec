// Stand-in for UnityEngine.Networking (Unity engine): UnityWebRequest over real HTTP (HttpClient on a thread).
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class DownloadHandler { public string text { get; internal set; } }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    public class UnityWebRequest : IDisposable
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        HttpRequestMessage msg;
        UnityWebRequestAsyncOperation op;
        public DownloadHandler downloadHandler { get; } = new DownloadHandler();
        public bool isDone => op != null && op.isDone;
        public bool isNetworkError { get; private set; }
        public bool isHttpError => responseCode >= 400;
        public string error { get; private set; }
        public long responseCode { get; private set; }

        public static UnityWebRequest Get(string url) => new UnityWebRequest { msg = new HttpRequestMessage(HttpMethod.Get, url) };
        public static UnityWebRequest Post(string url, Dictionary<string, string> formFields)
            => new UnityWebRequest { msg = new HttpRequestMessage(HttpMethod.Post, url) { Content = new FormUrlEncodedContent(formFields) } };

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            op = new UnityWebRequestAsyncOperation { webRequest = this };
            Task.Run(async () =>
            {
                try
                {
                    using var res = await client.SendAsync(msg);
                    responseCode = (long)res.StatusCode;
                    downloadHandler.text = await res.Content.ReadAsStringAsync();
                    if (responseCode >= 400) error = "HTTP/1.1 " + responseCode + " " + res.ReasonPhrase;
                }
                catch (Exception e) { isNetworkError = true; error = e.Message; }
                op.done = true;
            });
            return op;
        }
        public void Dispose() => msg?.Dispose();
    }
}
