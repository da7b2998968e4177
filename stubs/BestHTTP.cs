// Stand-in for the BestHTTP package: HTTPRequest over HttpClient and BestHTTP.SocketIO over the
// SocketIOClient package, plus Unity's WWW. The setting GAME_SERVER (default http://127.0.0.1:3003)
// sends every request to the stand-in server, keeping path and query. Callbacks run on the frame loop.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using UnityEngine;

namespace BestHTTP
{
    public static class Server
    {
        public static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(20) };

        public static string Address => Environment.GetEnvironmentVariable("GAME_SERVER") ?? "http://127.0.0.1:3003";

        /// <summary>The same path and query on the stand-in server.</summary>
        public static Uri Rewrite(Uri uri)
        {
            if (uri.IsFile) return uri;
            return new Uri(new Uri(Address), uri.PathAndQuery);
        }
    }

    public enum HTTPMethods { Get, Post }
    public enum HTTPRequestStates { Initial, Processing, Finished, Error }

    public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);
    public delegate void OnUploadProgressDelegate(HTTPRequest request, long uploaded, long length);

    public class HTTPResponse
    {
        public int StatusCode;
        public string Name = "";
        public byte[] Data;
        public bool IsSuccess => StatusCode >= 200 && StatusCode < 300;
        public string DataAsText => System.Text.Encoding.UTF8.GetString(Data);

        public Texture2D DataAsTexture2D
        {
            get
            {
                var tex = new Texture2D(0, 0) { name = Name };
                tex.LoadImage(Data);
                return tex;
            }
        }
    }

    public class HTTPRequest
    {
        readonly Uri uri;
        readonly HTTPMethods method;
        readonly OnRequestFinishedDelegate callback;
        readonly Dictionary<string, string> headers = new Dictionary<string, string>();
        readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public byte[] RawData;
        /// <summary>
        /// DisableCache is never read here, and this stub keeps no response cache; BestHTTP skips
        /// its cache for a request that sets it.
        /// </summary>
        public bool DisableCache;
        public OnUploadProgressDelegate OnUploadProgress;
        public HTTPRequestStates State = HTTPRequestStates.Initial;
        public Exception Exception;

        public HTTPRequest(Uri uri, OnRequestFinishedDelegate callback) : this(uri, HTTPMethods.Get, callback) { }

        public HTTPRequest(Uri uri, HTTPMethods method, OnRequestFinishedDelegate callback)
        {
            this.uri = uri; this.method = method; this.callback = callback;
        }

        /// <summary>
        /// Headers are only stored here: just Content-Type is sent, and only with RawData. BestHTTP
        /// sends every header given to SetHeader.
        /// </summary>
        public void SetHeader(string name, string value) => headers[name] = value;
        public void AddField(string name, string value) => fields.Add(new KeyValuePair<string, string>(name, value));

        public HTTPRequest Send()
        {
            State = HTTPRequestStates.Processing;
            Task.Run(async () =>
            {
                HTTPResponse response = null;
                try
                {
                    var message = new HttpRequestMessage(method == HTTPMethods.Post ? HttpMethod.Post : HttpMethod.Get, Server.Rewrite(uri));
                    if (RawData != null)
                    {
                        message.Content = new ByteArrayContent(RawData);
                        if (headers.TryGetValue("Content-Type", out var type)) message.Content.Headers.TryAddWithoutValidation("Content-Type", type);
                    }
                    else if (fields.Count > 0) message.Content = new FormUrlEncodedContent(fields);
                    var reply = await Server.client.SendAsync(message);
                    response = new HTTPResponse { StatusCode = (int)reply.StatusCode, Data = await reply.Content.ReadAsByteArrayAsync(), Name = uri.Segments.Last() };
                    State = HTTPRequestStates.Finished;
                }
                catch (Exception e)
                {
                    Exception = e;
                    // A timeout here also ends in Error, because HttpClient throws when its
                    // timeout runs out. BestHTTP has further states for this, such as TimedOut,
                    // ConnectionTimedOut, Aborted and Queued.
                    State = HTTPRequestStates.Error;
                }
                Engine.Post(() =>
                {
                    // Upload progress is reported only once, after the reply, with uploaded equal
                    // to length. BestHTTP reports it while the bytes go out.
                    if (response != null && RawData != null) OnUploadProgress?.Invoke(this, RawData.Length, RawData.Length);
                    callback(this, response);
                });
            });
            return this;
        }
    }
}

namespace BestHTTP.SocketIO.Transports
{
    public enum TransportTypes { Polling, WebSocket }
}

namespace BestHTTP.SocketIO
{
    public enum SocketIOEventTypes { Unknown, Connect, Disconnect, Event, Ack, Error }

    public delegate void SocketIOCallback(Socket socket, Packet packet, params object[] args);

    public class Packet
    {
        public string EventName;
        public Packet(string eventName) { EventName = eventName; }
    }

    public class Error
    {
        public string Message;
        public Error(string message) { Message = message; }
        public override string ToString() => Message;
    }

    public class SocketOptions
    {
        /// <summary>
        /// AutoConnect is never read in this stub, so nothing connects until Open is called.
        /// BestHTTP's SocketManager opens itself on construction when AutoConnect is set.
        /// </summary>
        public bool AutoConnect = true;
        public bool Reconnection = true;
        public TimeSpan Timeout = TimeSpan.FromSeconds(20);
        public Transports.TransportTypes ConnectWith = Transports.TransportTypes.Polling;
    }

    public class SocketManager
    {
        internal readonly SocketIOClient.SocketIO client;
        public Socket Socket { get; }

        /// <summary>The uri's host and port; its path (e.g. /socket.io/) is the engine path.</summary>
        public SocketManager(Uri uri, SocketOptions options)
        {
            var path = uri.AbsolutePath.TrimEnd('/');
            client = new SocketIOClient.SocketIO(new Uri(uri.GetLeftPart(UriPartial.Authority)), new SocketIOClient.SocketIOOptions
            {
                Path = path.Length > 0 ? path : "/socket.io",
                Reconnection = options.Reconnection,
                ConnectionTimeout = options.Timeout,
                Transport = options.ConnectWith == Transports.TransportTypes.WebSocket
                    ? SocketIOClient.Common.TransportProtocol.WebSocket : SocketIOClient.Common.TransportProtocol.Polling,
            });
            Socket = new Socket(this);
        }

        public void Open()
        {
            Task.Run(async () =>
            {
                try { await client.ConnectAsync(); }
                catch (Exception e) { Engine.Post(() => Socket.Raise(SocketIOEventTypes.Error, new Error(e.Message))); }
            });
        }

        public void Close()
        {
            Task.Run(async () => { try { await client.DisconnectAsync(); } catch (Exception) { } });
        }
    }

    public class Socket
    {
        readonly SocketManager manager;
        readonly Dictionary<string, List<SocketIOCallback>> handlers = new Dictionary<string, List<SocketIOCallback>>();

        internal Socket(SocketManager manager)
        {
            this.manager = manager;
            var client = manager.client;
            client.OnConnected += (s, e) => Engine.Post(() => Raise(SocketIOEventTypes.Connect));
            client.OnDisconnected += (s, reason) => Engine.Post(() => Raise(SocketIOEventTypes.Disconnect, reason));
            client.OnError += (s, message) => Engine.Post(() => Raise(SocketIOEventTypes.Error, new Error(message)));
            client.OnAny((name, context) =>
            {
                object[] args = Arguments(context.RawText);
                Engine.Post(() => Raise(name, args));
                return Task.CompletedTask;
            });
        }

        /// <summary>The event's arguments: objects as Dictionary, arrays as List, then strings and numbers.</summary>
        static object[] Arguments(string raw)
        {
            using var doc = JsonDocument.Parse(raw);
            var all = doc.RootElement.EnumerateArray().Select(Convert).ToList();
            if (all.Count > 0 && all[0] is string) all.RemoveAt(0);
            return all.ToArray();
        }

        internal static object Convert(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object: return e.EnumerateObject().ToDictionary(p => p.Name, p => Convert(p.Value));
                case JsonValueKind.Array: return e.EnumerateArray().Select(Convert).ToList();
                case JsonValueKind.String: return e.GetString();
                // Whole numbers come out as long and the rest as double. BestHTTP's default JSON
                // decoder gives double for every number, so a cast to double on a boxed long
                // throws here.
                case JsonValueKind.Number: return e.TryGetInt64(out var l) ? (object)l : e.GetDouble();
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                default: return null;
            }
        }

        public void On(string eventName, SocketIOCallback callback)
        {
            if (!handlers.TryGetValue(eventName, out var list)) handlers[eventName] = list = new List<SocketIOCallback>();
            list.Add(callback);
        }

        public void On(SocketIOEventTypes type, SocketIOCallback callback) => On("#" + type, callback);

        internal void Raise(SocketIOEventTypes type, params object[] args) => Raise("#" + type, args);

        internal void Raise(string eventName, params object[] args)
        {
            if (!handlers.TryGetValue(eventName, out var list)) return;
            foreach (var h in list.ToList()) Engine.Run(() => h(this, new Packet(eventName), args));
        }

        /// <summary>Sends in the order emitted.</summary>
        public Socket Emit(string eventName, params object[] args)
        {
            var client = manager.client;
            lock (handlers)
                sending = sending.ContinueWith(async _ =>
                {
                    try { await client.EmitAsync(eventName, args); }
                    catch (Exception e) { Engine.Post(() => Debug.Log("Emit " + eventName + ": " + e.Message)); }
                }).Unwrap();
            return this;
        }

        Task sending = Task.CompletedTask;

        public void Disconnect() => manager.Close();
    }
}

namespace UnityEngine
{
    /// <summary>Unity's WWW: a GET to the stand-in server, done when the reply is in.</summary>
    public class WWW
    {
        public bool isDone { get; private set; }
        public string error { get; private set; }
        public byte[] bytes = new byte[0];

        readonly string url;

        public WWW(string url)
        {
            this.url = url;
            Task.Run(async () =>
            {
                try
                {
                    var reply = await BestHTTP.Server.client.GetAsync(BestHTTP.Server.Rewrite(new Uri(url)));
                    bytes = await reply.Content.ReadAsByteArrayAsync();
                    if (!reply.IsSuccessStatusCode) error = (int)reply.StatusCode + " " + reply.ReasonPhrase;
                }
                catch (Exception e) { error = e.Message; }
                isDone = true;
            });
        }

        /// <summary>
        /// The version is ignored and nothing is cached, so every call downloads again. Unity keeps
        /// the download in its cache under that version.
        /// </summary>
        public static WWW LoadFromCacheOrDownload(string url, int version) => new WWW(url);
        public static string EscapeURL(string s) => Uri.EscapeDataString(s);
        public string text => System.Text.Encoding.UTF8.GetString(bytes);
        /// <summary>
        /// Only the bytes are cleared, and the request runs on and may fill bytes and isDone later.
        /// Unity's Dispose aborts an unfinished download.
        /// </summary>
        public void Dispose() => bytes = new byte[0];

        public Texture2D texture
        {
            get
            {
                var tex = new Texture2D(8, 8) { name = url.Substring(url.LastIndexOf('/') + 1) };
                tex.LoadImage(bytes);
                return tex;
            }
        }
    }
}
