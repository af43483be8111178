// Stand-in for Unity's UnityEngine.Networking.UnityWebRequest (engine not available here): a real HTTP request sent by SendWebRequest.
using System;
using System.Net.Http;
using System.Text;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        readonly HttpRequestMessage request;
        internal HttpJob job;

        UnityWebRequest(HttpRequestMessage request)
        {
            this.request = request;
            downloadHandler = new DownloadHandler(this);
        }

        /// <summary>The form goes as application/x-www-form-urlencoded (UTF-8).</summary>
        public static UnityWebRequest Post(string uri, WWWForm formData) =>
            new UnityWebRequest(new HttpRequestMessage(HttpMethod.Post, uri) { Content = new FormUrlEncodedContent(formData.fields) });

        /// <summary>A coroutine can yield the returned operation until the response is in.</summary>
        public AsyncOperation SendWebRequest() => job = new HttpJob(request);

        public DownloadHandler downloadHandler { get; }
        public bool isNetworkError => job != null && job.isDone && job.networkError;
        public bool isHttpError => job != null && job.isDone && job.code >= 400;
        public string error => job?.isDone == true ? job.error : null;

        public void Dispose() => request.Dispose();
    }

    public class DownloadHandler
    {
        readonly UnityWebRequest request;

        internal DownloadHandler(UnityWebRequest request) => this.request = request;

        public string text => Encoding.UTF8.GetString(request.job?.data ?? Array.Empty<byte>());
    }
}
