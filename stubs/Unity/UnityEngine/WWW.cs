// Stand-in for Unity's WWW and WWWForm (engine not available here): real HTTP through one shared HttpClient, polled by coroutines.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value));
    }

    /// <summary>A GET request started by the constructor.</summary>
    public class WWW : IDisposable
    {
        readonly HttpJob job;

        public WWW(string url) => job = new HttpJob(new HttpRequestMessage(HttpMethod.Get, url));

        public bool isDone => job.isDone;
        public float progress => job.progress;
        public string error => job.isDone ? job.error : null;
        public byte[] bytes => job.data;
        public string text => Encoding.UTF8.GetString(job.data);

        /// <summary>Releases the downloaded bytes.</summary>
        public void Dispose() => job.data = Array.Empty<byte>();

        /// <summary>Sized from a PNG header; other data gives Unity's 8x8 "?" texture.</summary>
        public Texture2D texture
        {
            get
            {
                var d = job.data;
                bool png = d.Length >= 24 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G';
                return png ? new Texture2D(BinaryPrimitives.ReadInt32BigEndian(d.AsSpan(16)), BinaryPrimitives.ReadInt32BigEndian(d.AsSpan(20))) : new Texture2D(8, 8);
            }
        }
    }

    /// <summary>Runs one request on the thread pool; the fields are complete once done is set.</summary>
    internal sealed class HttpJob : AsyncOperation
    {
        static readonly HttpClient client = new HttpClient();

        internal byte[] data = Array.Empty<byte>();
        internal string error;
        internal long code = -1;
        internal bool networkError;

        internal HttpJob(HttpRequestMessage request) => _ = Run(request);

        async Task Run(HttpRequestMessage request)
        {
            try
            {
                using var response = await client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead);
                code = (long)response.StatusCode;
                long length = response.Content.Headers.ContentLength ?? 0;
                using var stream = await response.Content.ReadAsStreamAsync();
                var received = new MemoryStream();
                var chunk = new byte[65536];
                int n;
                while ((n = await stream.ReadAsync(chunk)) > 0)
                {
                    received.Write(chunk, 0, n);
                    if (length > 0)
                        m_Progress = (float)received.Length / length;
                }
                data = received.ToArray();
                if (!response.IsSuccessStatusCode)
                    error = $"HTTP/1.1 {code} {response.ReasonPhrase}";
            }
            catch (Exception e)
            {
                networkError = true;
                error = e.Message;
            }
            done = true;
        }
    }
}
