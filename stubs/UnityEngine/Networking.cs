// Stand-in for UnityEngine.Networking (UnityWebRequest, DownloadHandler) and WWWForm: real HTTP through System.Net.Http.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>Form fields sent URL-encoded (application/x-www-form-urlencoded), as Unity sends a form without files.</summary>
    public class WWWForm
    {
        readonly List<KeyValuePair<string, string>> m_Fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value) { m_Fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }

        public Dictionary<string, string> headers
        {
            get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; }
        }
        public byte[] data
        {
            get
            {
                var sb = new StringBuilder();
                foreach (var f in m_Fields)
                {
                    if (sb.Length > 0) sb.Append('&');
                    sb.Append(WebUtility.UrlEncode(f.Key)).Append('=').Append(WebUtility.UrlEncode(f.Value));
                }
                return Encoding.UTF8.GetBytes(sb.ToString());
            }
        }
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler : IDisposable
    {
        internal byte[] m_Data;
        public byte[] data { get { return m_Data; } }
        public string text { get { return m_Data == null ? null : Encoding.UTF8.GetString(m_Data); } }
        public bool isDone { get; internal set; }
        public void Dispose() { }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler { }

    /// <summary>
    /// The operation SendWebRequest returns. A coroutine that yields it polls it every frame (the engine steps
    /// an IEnumerator it is given), and the request's own isDone polls it too, so it completes on the main thread.
    /// </summary>
    public class UnityWebRequestAsyncOperation : AsyncOperation, IEnumerator
    {
        internal UnityWebRequest m_Request;
        public UnityWebRequest webRequest { get { return m_Request; } }
        public new bool isDone { get { return m_Request.Poll(); } }

        object IEnumerator.Current { get { return null; } }
        bool IEnumerator.MoveNext() { return !m_Request.Poll(); }
        void IEnumerator.Reset() { }
    }

    /// <summary>One HTTP request made for real; results are read once the task has ended (see isDone).</summary>
    public class UnityWebRequest : IDisposable
    {
        public const string kHttpVerbGET = "GET";
        public const string kHttpVerbPOST = "POST";
        static readonly HttpClient s_Client = new HttpClient(new HttpClientHandler { UseCookies = false }) { Timeout = Timeout.InfiniteTimeSpan };

        byte[] m_Body;
        string m_ContentType;
        Task<(long code, byte[] body, string error)> m_Task;
        UnityWebRequestAsyncOperation m_Operation;
        readonly CancellationTokenSource m_Cancel = new CancellationTokenSource();
        bool m_Done, m_NetworkError;

        public string url { get; set; }
        public string method { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public bool chunkedTransfer { get; set; }   // kept only: the body is sent whole
        /// <summary>Seconds before the request is given up (0: none).</summary>
        public int timeout { get; set; }
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public bool isDone { get { return Poll(); } }
        public bool isNetworkError { get { Poll(); return m_NetworkError; } }
        public bool isHttpError { get { Poll(); return !m_NetworkError && responseCode >= 400; } }
        /// <summary>
        /// Stays 0 until the request is done, whereas Unity counts bytes as they arrive.
        /// </summary>
        public ulong downloadedBytes { get { Poll(); return m_Done && downloadHandler?.data != null ? (ulong)downloadHandler.data.Length : 0UL; } }
        /// <summary>
        /// Only 0 or 1 here, never a fraction in between; Unity reports progress as the body
        /// arrives.
        /// </summary>
        public float downloadProgress { get { return Poll() ? 1f : 0f; } }

        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri, kHttpVerbGET) { downloadHandler = new DownloadHandlerBuffer() };
        }
        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            return new UnityWebRequest(uri, kHttpVerbPOST)
            {
                downloadHandler = new DownloadHandlerBuffer(),
                m_Body = formData.data,
                m_ContentType = formData.headers["Content-Type"],
            };
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (m_Operation != null) throw new InvalidOperationException("UnityWebRequest has already been sent; its method cannot be changed");
            m_Operation = new UnityWebRequestAsyncOperation { m_Request = this };
            if (timeout > 0) m_Cancel.CancelAfter(TimeSpan.FromSeconds(timeout));
            m_Task = Send(m_Cancel.Token);
            return m_Operation;
        }

        async Task<(long, byte[], string)> Send(CancellationToken token)
        {
            try
            {
                var message = new HttpRequestMessage(new HttpMethod(method), url);
                if (m_Body != null)
                {
                    message.Content = new ByteArrayContent(m_Body);
                    message.Content.Headers.TryAddWithoutValidation("Content-Type", m_ContentType);
                }
                using (HttpResponseMessage response = await s_Client.SendAsync(message, token).ConfigureAwait(false))
                {
                    byte[] body = await response.Content.ReadAsByteArrayAsync(token).ConfigureAwait(false);
                    long code = (long)response.StatusCode;
                    string err = code >= 400 ? "HTTP/1.1 " + code + " " + response.ReasonPhrase : null;
                    return (code, body, err);
                }
            }
            catch (OperationCanceledException) { return (0, null, m_Cancel.IsCancellationRequested && timeout > 0 ? "Request timeout" : "Request aborted"); }
            catch (HttpRequestException e) { return (0, null, "Cannot connect to destination host" + (e.Message.Length > 0 ? " (" + e.Message + ")" : "")); }
            catch (Exception e) { return (0, null, e.Message); }
        }

        /// <summary>Takes the results in once the task has ended; true when done.</summary>
        internal bool Poll()
        {
            // Nothing completes until something polls: isDone, the other properties or a yielding
            // coroutine. Unity finishes requests on its own, so here a request nobody polls never
            // completes its operation.
            if (m_Done) return true;
            if (m_Task == null || !m_Task.IsCompleted) return false;
            var (code, body, err) = m_Task.Result;
            responseCode = code;
            error = err;
            m_NetworkError = code == 0;
            if (downloadHandler != null) { downloadHandler.m_Data = body; downloadHandler.isDone = true; }
            m_Done = true;
            m_Operation.Complete();
            return true;
        }

        public void Abort() { m_Cancel.Cancel(); }
        public void Dispose() { if (!m_Done) m_Cancel.Cancel(); }
    }
}
