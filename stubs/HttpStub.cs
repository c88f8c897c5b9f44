// Common part of the stand-ins: an HttpListener on 127.0.0.1 that hands each request, one at a time, to the stand-in.
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace track.stubs
{
    public abstract class HttpStub : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();

        /// <summary>Where it serves, with the trailing slash: http://127.0.0.1:{port}/</summary>
        public string BaseUrl { get; private set; }

        /// <summary>Reads the stand-in's data (users, rows...) from a JSON file.</summary>
        public abstract void Load(string file);

        /// <summary>Answers one request.</summary>
        protected abstract void Handle(HttpListenerRequest request, HttpListenerResponse response);

        /// <summary>Starts serving on the port; 0 takes a free one.</summary>
        protected void Listen(int port)
        {
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }

            BaseUrl = $"http://127.0.0.1:{port}/";
            _listener.Prefixes.Add(BaseUrl);
            _listener.Start();
            Task.Run(Serve);
        }

        private async Task Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync();
                }
                catch (Exception) when (!_listener.IsListening)
                {
                    return;
                }

                try
                {
                    Handle(context.Request, context.Response);
                }
                catch (Exception ex)
                {
                    Reply(context.Response, 500, "text/plain", ex.Message);
                }

                Console.WriteLine($"{context.Request.HttpMethod} {context.Request.Url.AbsolutePath} {context.Response.StatusCode}");
                context.Response.Close();
            }
        }

        protected static string ReadBody(HttpListenerRequest request)
        {
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }

        protected static void Reply(HttpListenerResponse response, int status, string contentType, string body)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(body);
            response.StatusCode = status;
            response.ContentType = contentType;
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
        }

        public void Dispose()
        {
            _listener.Close();
        }
    }
}
