// Replacement for System.Web.Http.SelfHost.HttpSelfHostServer (package not served): listens on the
// configuration's base address with HttpListener (any host name of that port, as the self-host's
// default strong wildcard does) and hands each request to Web API's HttpServer pipeline.
// An https address needs a certificate bound to the port (on Mono: httpcfg -add -port N ...).
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace System.Web.Http.SelfHost
{
    public class HttpSelfHostServer : HttpServer
    {
        private readonly HttpSelfHostConfiguration configuration;
        private HttpListener listener;

        public HttpSelfHostServer(HttpSelfHostConfiguration configuration)
            : base(configuration)
        {
            this.configuration = configuration;
        }

        public Task OpenAsync()
        {
            Uri address = configuration.BaseAddress;
            listener = new HttpListener();
            listener.Prefixes.Add(address.Scheme + "://+:" + address.Port + address.AbsolutePath.TrimEnd('/') + "/");
            listener.Start();
            Task.Factory.StartNew(Listen, TaskCreationOptions.LongRunning);
            return Task.FromResult(0);
        }

        public Task CloseAsync()
        {
            if (listener != null)
            {
                listener.Close();
                listener = null;
            }
            return Task.FromResult(0);
        }

        private void Listen()
        {
            HttpListener current = listener;
            while (current != null && current.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = current.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                Task.Run(() => ProcessAsync(context));
            }
        }

        private async Task ProcessAsync(HttpListenerContext context)
        {
            HttpListenerResponse output = context.Response;
            try
            {
                HttpRequestMessage request = new HttpRequestMessage(new HttpMethod(context.Request.HttpMethod), context.Request.Url);
                if (context.Request.HasEntityBody)
                {
                    // The body is not limited here; the real self-host refuses a request larger
                    // than the configuration's MaxReceivedMessageSize, 64 KB by default.
                    request.Content = new StreamContent(context.Request.InputStream);
                }
                foreach (string name in context.Request.Headers.AllKeys)
                {
                    string[] values = context.Request.Headers.GetValues(name);
                    if (!request.Headers.TryAddWithoutValidation(name, values) && request.Content != null)
                    {
                        request.Content.Headers.TryAddWithoutValidation(name, values);
                    }
                }

                using (HttpResponseMessage response = await SendAsync(request, CancellationToken.None))
                {
                    output.StatusCode = (int)response.StatusCode;
                    foreach (var header in response.Headers)
                    {
                        output.Headers[header.Key] = string.Join(",", header.Value);
                    }
                    byte[] body = response.Content == null ? new byte[0] : await response.Content.ReadAsByteArrayAsync();
                    if (response.Content != null)
                    {
                        foreach (var header in response.Content.Headers)
                        {
                            if (header.Key != "Content-Length")
                            {
                                output.Headers[header.Key] = string.Join(",", header.Value);
                            }
                        }
                    }
                    output.ContentLength64 = body.Length;
                    output.OutputStream.Write(body, 0, body.Length);
                }
            }
            catch (Exception)
            {
                output.StatusCode = (int)HttpStatusCode.InternalServerError;
            }
            finally
            {
                output.Close();
            }
        }
    }
}
