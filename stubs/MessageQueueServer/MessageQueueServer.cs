// Stand-in for the message queue server that cannot be had here: an in-memory HttpListener server
// speaking the REST protocol that Taldevia's RestApi client (TaldeviaRestApi, HttpClient) uses.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading;

namespace MessageQueueStub
{
    /// <summary>
    /// In-memory message queue server listening on http://127.0.0.1:{port}/ with one auth token.
    /// </summary>
    public sealed class MessageQueueServer : IDisposable
    {
        /// <summary>
        /// The all-zero token the client uses as its invalid token; it is always refused.
        /// </summary>
        public const string InvalidAuthToken = "0000000000000000000000000000000000000000000000";

        // Letters, digits, underscores, hyphens and embedded spaces, at most 64 characters.
        private static readonly Regex NameRegex = new Regex("^[A-Za-z0-9_-]([A-Za-z0-9_ -]*[A-Za-z0-9_-])?$");

        private static readonly Dictionary<int, (int Status, string Text)> Errors = new Dictionary<int, (int, string)>
        {
            { 2, (404, "Route Not Found") },
            { 100, (401, "Token required for authentication") },
            { 101, (401, "Error processing token") },
            { 102, (406, "POST body does not exist or is not properly formatted") },
            { 103, (400, "Invalid Name") },
            { 104, (409, "Object already exists") },
            { 105, (404, "Project ID Not found") },
            { 106, (404, "Queue Name Not found") },
            { 107, (400, "Invalid message ID") },
            { 108, (400, "No message bodies to post") },
            { 110, (400, "NORVATEC caught an exception") },
            { 903, (400, "Invalid message") },
        };

        private static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions
        {
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
        };

        private readonly object _sync = new object();
        private readonly List<Project> _projects = new List<Project>();
        private HttpListener _listener;
        private Thread _thread;

        public MessageQueueServer(int port, string token, string projectId = null, params string[] queueNames)
        {
            Port = port;
            Token = token;
            BaseUrl = new Uri($"http://127.0.0.1:{port}/");
            if (projectId != null)
            {
                var project = new Project { Id = projectId, Name = projectId };
                foreach (var queueName in queueNames ?? new string[0])
                {
                    project.Queues.Add(new Queue { Id = NewId(), Name = queueName });
                }
                _projects.Add(project);
            }
        }

        public int Port { get; }

        public string Token { get; }

        public Uri BaseUrl { get; }

        public void Start()
        {
            _listener = new HttpListener();
            _listener.Prefixes.Add(BaseUrl.ToString());
            _listener.Start();
            _thread = new Thread(Serve) { IsBackground = true, Name = "MessageQueueServer" };
            _thread.Start();
        }

        public void Stop()
        {
            if (_listener == null)
            {
                return;
            }
            _listener.Close();
            _thread.Join();
            _listener = null;
        }

        public void Dispose()
        {
            Stop();
        }

        /// <summary>
        /// Returns a snapshot of the messages stored in a queue, oldest first; empty when the
        /// project or queue does not exist.
        /// </summary>
        public IReadOnlyList<StoredMessage> GetMessages(string projectId, string queueName)
        {
            lock (_sync)
            {
                var queue = _projects.FirstOrDefault(p => p.Id == projectId)?.Queues.FirstOrDefault(q => q.Name == queueName);
                return queue == null ? new StoredMessage[0] : queue.Messages.ToArray();
            }
        }

        private void Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    // The listener was closed by Stop().
                    return;
                }

                int status;
                string json;
                try
                {
                    lock (_sync)
                    {
                        (status, json) = Handle(context.Request);
                    }
                }
                catch (ApiError error)
                {
                    (status, json) = ErrorReply(error.Code);
                }
                catch (Exception)
                {
                    (status, json) = ErrorReply(110);
                }

                try
                {
                    var bytes = Encoding.UTF8.GetBytes(json);
                    context.Response.StatusCode = status;
                    context.Response.ContentType = "application/json; charset=utf-8";
                    context.Response.ContentLength64 = bytes.Length;
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    context.Response.Close();
                }
                catch (Exception)
                {
                    // The client went away; nothing to do.
                }
            }
        }

        private (int, string) Handle(HttpListenerRequest request)
        {
            var auth = request.Headers["Authorization"] ?? "";
            var token = auth.StartsWith("Bearer", StringComparison.OrdinalIgnoreCase) ? auth.Substring(6).Trim() : "";
            if (token.Length == 0)
            {
                throw new ApiError(100);
            }
            if (token != Token || token == InvalidAuthToken)
            {
                throw new ApiError(101);
            }

            var path = request.RawUrl.Split('?')[0];
            var parts = path.Split('/', StringSplitOptions.RemoveEmptyEntries).Select(Uri.UnescapeDataString).ToArray();
            var route = request.HttpMethod + " " + string.Join("/", parts.Select((p, i) => i % 2 == 0 ? p : "*"));

            switch (route)
            {
                case "GET service/*":
                    if (parts[1] != "bind")
                    {
                        break;
                    }
                    return (200, ToJson(new JsonObject
                    {
                        ["client"] = request.UserAgent ?? "",
                        ["epoch"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString(),
                        ["url"] = BaseUrl.ToString()
                    }));

                case "POST projects":
                {
                    var name = ReadName(request);
                    if (_projects.Any(p => p.Name == name))
                    {
                        throw new ApiError(104);
                    }
                    var project = new Project { Id = NewId(), Name = name };
                    _projects.Add(project);
                    return (201, ToJson(ProjectJson(project)));
                }

                case "GET projects":
                    return (200, ToJson(new JsonArray(_projects.Select(p => (JsonNode)ProjectJson(p)).ToArray())));

                case "DELETE projects/*":
                {
                    var project = FindProject(parts[1]);
                    _projects.Remove(project);
                    return (200, ToJson(ProjectJson(project)));
                }

                case "POST projects/*/queues":
                {
                    var project = FindProject(parts[1]);
                    var name = ReadName(request);
                    if (project.Queues.Any(q => q.Name == name))
                    {
                        throw new ApiError(104);
                    }
                    var queue = new Queue { Id = NewId(), Name = name };
                    project.Queues.Add(queue);
                    return (201, ToJson(QueueJson(project, queue)));
                }

                case "GET projects/*/queues":
                {
                    var project = FindProject(parts[1]);
                    return (200, ToJson(new JsonArray(project.Queues.Select(q => (JsonNode)QueueJson(project, q)).ToArray())));
                }

                case "GET projects/*/queues/*":
                {
                    var project = FindProject(parts[1]);
                    return (200, ToJson(QueueJson(project, FindQueue(project, parts[3]))));
                }

                case "DELETE projects/*/queues/*":
                {
                    var project = FindProject(parts[1]);
                    var queue = FindQueue(project, parts[3]);
                    project.Queues.Remove(queue);
                    return (200, ToJson(QueueJson(project, queue)));
                }

                case "POST projects/*/queues/*/messages":
                {
                    var project = FindProject(parts[1]);
                    var queue = FindQueue(project, parts[3]);
                    return (201, ToJson(PostMessages(request, project, queue)));
                }

                case "GET projects/*/queues/*/messages/*":
                {
                    var project = FindProject(parts[1]);
                    var queue = FindQueue(project, parts[3]);
                    var message = queue.Messages.FirstOrDefault(m => m.Id == parts[5]) ?? throw new ApiError(107);
                    return (200, ToJson(new JsonObject
                    {
                        ["id"] = message.Id,
                        ["body"] = message.Payload,
                        ["envelope"] = new JsonObject
                        {
                            ["media_type"] = message.MediaType + (message.IsBase64 ? ".b64" : ""),
                            ["schema"] = message.Schema,
                            ["metadata"] = new JsonObject
                            {
                                ["mq_oid"] = message.Id,
                                ["mq_server_timestamp"] = message.ServerTimestamp,
                                ["user_agent"] = message.UserAgent
                            }
                        }
                    }));
                }
            }
            throw new ApiError(2);
        }

        private JsonObject PostMessages(HttpListenerRequest request, Project project, Queue queue)
        {
            var bodies = ReadBody(request)["messages"] as JsonArray ?? throw new ApiError(102);
            if (bodies.Count == 0)
            {
                throw new ApiError(108);
            }

            // Every body is checked before any is stored, so a bad batch stores nothing.
            var messages = new List<StoredMessage>();
            foreach (var item in bodies)
            {
                var body = (item as JsonObject)?["body"] as JsonValue;
                if (body == null || !body.TryGetValue(out string text))
                {
                    throw new ApiError(102);
                }
                messages.Add(Decode(text, project, queue, request.UserAgent ?? ""));
            }

            queue.Messages.AddRange(messages);
            foreach (var message in messages)
            {
                Console.WriteLine($"{queue.Name}: {message.Text.Replace("\r", "\\r").Replace("\n", "\\n")}");
            }
            return new JsonObject { ["ids"] = new JsonArray(messages.Select(m => (JsonNode)m.Id).ToArray()) };
        }

        private static StoredMessage Decode(string body, Project project, Queue queue, string userAgent)
        {
            // Body format: =?media_type:<type>[.b64]?=<payload>
            const string Prefix = "=?media_type:";
            var end = body.StartsWith(Prefix, StringComparison.Ordinal) ? body.IndexOf("?=", Prefix.Length, StringComparison.Ordinal) : -1;
            if (end <= Prefix.Length)
            {
                throw new ApiError(903);
            }
            var mediaType = body.Substring(Prefix.Length, end - Prefix.Length);
            var payload = body.Substring(end + 2);
            var isBase64 = mediaType.EndsWith(".b64", StringComparison.Ordinal);
            string text = payload;
            if (isBase64)
            {
                mediaType = mediaType.Substring(0, mediaType.Length - 4);
                try
                {
                    text = new UTF8Encoding(false, true).GetString(Convert.FromBase64String(payload));
                }
                catch (Exception)
                {
                    throw new ApiError(903);
                }
            }

            var schema = "";
            try
            {
                if (JsonNode.Parse(text) is JsonObject obj && obj["schema"] is JsonValue value && value.TryGetValue(out string s))
                {
                    schema = s;
                }
            }
            catch (JsonException)
            {
                // Not JSON: no schema.
            }

            return new StoredMessage
            {
                Id = NewId(),
                ProjectId = project.Id,
                QueueName = queue.Name,
                MediaType = mediaType,
                IsBase64 = isBase64,
                Payload = payload,
                Text = text,
                Schema = schema,
                UserAgent = userAgent,
                ServerTimestamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds()
            };
        }

        private static JsonObject ReadBody(HttpListenerRequest request)
        {
            try
            {
                Stream stream = request.InputStream;
                if ((request.Headers["Content-Encoding"] ?? "").Contains("gzip", StringComparison.OrdinalIgnoreCase))
                {
                    stream = new GZipStream(stream, CompressionMode.Decompress);
                }
                using (var reader = new StreamReader(stream, Encoding.UTF8))
                {
                    return JsonNode.Parse(reader.ReadToEnd()) as JsonObject ?? throw new ApiError(102);
                }
            }
            catch (ApiError)
            {
                throw;
            }
            catch (Exception)
            {
                throw new ApiError(102);
            }
        }

        private static string ReadName(HttpListenerRequest request)
        {
            var value = ReadBody(request)["name"] as JsonValue;
            if (value == null || !value.TryGetValue(out string name) || name.Length > 64 || !NameRegex.IsMatch(name))
            {
                throw new ApiError(103);
            }
            return name;
        }

        private Project FindProject(string id)
        {
            return _projects.FirstOrDefault(p => p.Id == id) ?? throw new ApiError(105);
        }

        private static Queue FindQueue(Project project, string name)
        {
            return project.Queues.FirstOrDefault(q => q.Name == name) ?? throw new ApiError(106);
        }

        private static JsonObject ProjectJson(Project project)
        {
            return new JsonObject { ["projectid"] = project.Id, ["projectname"] = project.Name };
        }

        private static JsonObject QueueJson(Project project, Queue queue)
        {
            return new JsonObject
            {
                ["projectid"] = project.Id,
                ["queueid"] = queue.Id,
                ["queuename"] = queue.Name,
                ["uniquename"] = project.Id + "." + queue.Name
            };
        }

        private static (int, string) ErrorReply(int code)
        {
            var (status, text) = Errors[code];
            return (status, ToJson(new JsonObject { ["msg"] = $"(taldevia:{code:D3}) {text}" }));
        }

        private static string ToJson(JsonNode node)
        {
            return node.ToJsonString(JsonOptions);
        }

        private static string NewId()
        {
            return Guid.NewGuid().ToString("N").Substring(0, 24);
        }

        private sealed class Project
        {
            public string Id;
            public string Name;
            public readonly List<Queue> Queues = new List<Queue>();
        }

        private sealed class Queue
        {
            public string Id;
            public string Name;
            public readonly List<StoredMessage> Messages = new List<StoredMessage>();
        }

        private sealed class ApiError : Exception
        {
            public ApiError(int code)
            {
                Code = code;
            }

            public int Code { get; }
        }
    }
}
