// Stands in for BestHTTP 1.x: requests go out for real over System.Net.Http with their headers and cookies; state and response (status, text, cookies) are filled in from the network thread.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using BestHTTP.Cookies;

namespace BestHTTP
{
    public enum HTTPMethods
    {
        Get,
        Post
    }

    public enum HTTPRequestStates
    {
        Initial,
        Queued,
        Finished,
        Error,
        Aborted,
        ConnectionTimedOut,
        TimedOut
    }

    public sealed class HTTPResponse
    {
        public int StatusCode { get; internal set; }
        public string DataAsText { get; internal set; }
        public List<Cookie> Cookies { get; internal set; }
    }

    public sealed class HTTPRequest : IEnumerator
    {
        private readonly Dictionary<string, string> _headers = new Dictionary<string, string>();
        private volatile HTTPRequestStates _state;

        public HTTPRequest(Uri uri)
        {
            Uri = uri;
        }

        public Uri Uri { get; }
        public HTTPMethods MethodType { get; set; }
        public bool DisableCache { get; set; }
        public bool IsKeepAlive { get; set; } = true;
        public TimeSpan ConnectTimeout { get; set; } = TimeSpan.FromSeconds(20);
        public TimeSpan Timeout { get; set; } = TimeSpan.FromSeconds(60);
        public byte[] RawData { get; set; }
        public List<Cookie> Cookies { get; set; } = new List<Cookie>();
        public HTTPRequestStates State => _state;
        public HTTPResponse Response { get; private set; }
        public Exception Exception { get; private set; }

        public object Current => null;

        public bool MoveNext() => _state < HTTPRequestStates.Finished;

        public void Reset()
        {
        }

        public void SetHeader(string name, string value) => _headers[name] = value;

        public HTTPRequest Send()
        {
            _state = HTTPRequestStates.Queued;
            Task.Run(Process);
            return this;
        }

        private async Task Process()
        {
            using var handler = new SocketsHttpHandler { UseCookies = false, ConnectTimeout = ConnectTimeout };
            using var client = new HttpClient(handler) { Timeout = System.Threading.Timeout.InfiniteTimeSpan };
            using var timeout = new CancellationTokenSource(Timeout);
            var method = MethodType == HTTPMethods.Post ? HttpMethod.Post : HttpMethod.Get;
            using var message = new HttpRequestMessage(method, Uri);
            if (RawData != null || method == HttpMethod.Post)
            {
                message.Content = new ByteArrayContent(RawData ?? Array.Empty<byte>());
            }
            foreach (var header in _headers)
            {
                if (!message.Headers.TryAddWithoutValidation(header.Key, header.Value))
                {
                    message.Content?.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
            }
            message.Headers.ConnectionClose = !IsKeepAlive;
            if (Cookies.Count > 0)
            {
                message.Headers.TryAddWithoutValidation("Cookie", string.Join("; ", Cookies.Select(c => c.Name + "=" + c.Value)));
            }
            try
            {
                using var response = await client.SendAsync(message, timeout.Token);
                var text = await response.Content.ReadAsStringAsync(timeout.Token);
                var received = response.Headers.TryGetValues("Set-Cookie", out var values)
                    ? values.Select(Cookie.Parse).Where(c => c != null).ToList()
                    : new List<Cookie>();
                Response = new HTTPResponse { StatusCode = (int)response.StatusCode, DataAsText = text, Cookies = received };
                _state = HTTPRequestStates.Finished;
            }
            catch (OperationCanceledException e)
            {
                Exception = e;
                _state = timeout.IsCancellationRequested ? HTTPRequestStates.TimedOut : HTTPRequestStates.ConnectionTimedOut;
            }
            catch (Exception e)
            {
                Exception = e;
                _state = HTTPRequestStates.Error;
            }
        }
    }
}

namespace BestHTTP.Cookies
{
    public sealed class Cookie
    {
        public Cookie(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }
        public string Value { get; }

        internal static Cookie Parse(string header)
        {
            var pair = header.Split(';')[0];
            var at = pair.IndexOf('=');
            return at <= 0 ? null : new Cookie(pair.Substring(0, at).Trim(), pair.Substring(at + 1).Trim());
        }
    }
}
