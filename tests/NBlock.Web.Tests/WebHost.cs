/*
 * Hosts the test site in process. Site copies the site and the test build into a temporary folder
 * and has ASP.NET create an application domain there, which hands back a SiteHost proxy. Each Get,
 * Post or PostFile call crosses into that domain, where SiteHost runs one request through
 * HttpRuntime with a TestWorkerRequest that supplies the verb, headers and body and captures the
 * status, headers and output. Send waits for the request's end signal, and the Response is
 * returned across the domain boundary.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Hosting;
using Xunit;

namespace NBlock.Web.Tests
{
    /// <summary>A response as the test site sent it.</summary>
    [Serializable]
    public class Response
    {
        /// <summary>
        /// All of these are serializable fields, since each Response is copied back from the site's
        /// application domain.
        /// </summary>
        public int Status;
        public string Body;
        public Dictionary<string, string> Headers = new Dictionary<string, string>();
    }

    /// <summary>
    /// The host's part: lives in the ASP.NET application domain that Mono's ASP.NET runtime makes for
    /// the test site, and serves one request per call through HttpRuntime.
    /// </summary>
    public class SiteHost : MarshalByRefObject
    {
        public Response Send(string verb, string page, string query, string contentType, byte[] body)
        {
            // A query inside the page path overrides the query argument, so "Log/Fail?x=1" sends
            // page "Log/Fail" with query "x=1".
            if (page.Contains("?"))
            {
                query = page.Substring(page.IndexOf('?') + 1);
                page = page.Substring(0, page.IndexOf('?'));
            }
            var writer = new StringWriter();
            var request = new TestWorkerRequest(page, query ?? "", writer, verb, contentType, body);
            // ProcessRequest can return before the request finishes, so the wait is on
            // EndOfRequest for up to 60 seconds; after a timeout, the response is returned as it
            // stands.
            HttpRuntime.ProcessRequest(request);
            request.Done.WaitOne(TimeSpan.FromSeconds(60));
            // The body is read only after the wait, once the runtime has written its output to the
            // writer.
            request.Response.Body = writer.ToString();
            return request.Response;
        }

        public override object InitializeLifetimeService()
        {
            // A null lease keeps the remoting object alive for as long as the domain lives, so the
            // proxy held by Site does not expire between tests.
            return null;
        }
    }

    internal class TestWorkerRequest : SimpleWorkerRequest
    {
        private readonly string _Verb;
        private readonly string _ContentType;
        private readonly byte[] _Body;
        /// <summary>
        /// Status starts at 200 in case the runtime never calls SendStatus.
        /// </summary>
        public readonly Response Response = new Response { Status = 200 };
        public readonly System.Threading.ManualResetEvent Done = new System.Threading.ManualResetEvent(false);

        public TestWorkerRequest(string page, string query, TextWriter output, string verb, string contentType, byte[] body)
            : base(page, query, output)
        {
            _Verb = verb;
            _ContentType = contentType;
            // A null body becomes empty, which gives a Content-Length of 0.
            _Body = body ?? new byte[0];
        }

        public override string GetHttpVerbName() { return _Verb; }

        public override string GetKnownRequestHeader(int index)
        {
            // Content type and length come from this request; every other known header falls back
            // to the base worker request.
            if (index == HeaderContentType) return _ContentType;
            if (index == HeaderContentLength) return _Body.Length.ToString();
            return base.GetKnownRequestHeader(index);
        }

        public override byte[] GetPreloadedEntityBody() { return _Body; }
        public override int GetPreloadedEntityBodyLength() { return _Body.Length; }
        public override int GetTotalEntityBodyLength() { return _Body.Length; }
        /// <summary>
        /// The whole body is preloaded, so ReadEntityBody has nothing left to give and returns 0.
        /// </summary>
        public override bool IsEntireEntityBodyIsPreloaded() { return true; }
        public override int ReadEntityBody(byte[] buffer, int size) { return 0; }

        public override void SendStatus(int statusCode, string statusDescription) { Response.Status = statusCode; }
        /// <summary>
        /// A header sent twice keeps its last value.
        /// </summary>
        public override void SendKnownResponseHeader(int index, string value) { Response.Headers[GetKnownResponseHeaderName(index)] = value; }
        public override void SendUnknownResponseHeader(string name, string value) { Response.Headers[name] = value; }
        /// <summary>
        /// Done is set after the base work, so Send reads a finished response.
        /// </summary>
        public override void EndOfRequest() { base.EndOfRequest(); Done.Set(); }
    }

    /// <summary>
    /// Copies the test site and the built assemblies into a fresh folder and starts the site there,
    /// once for all the web tests.
    /// </summary>
    public class Site : IDisposable
    {
        /// <summary>
        /// The folder is unique to each Site, so separate runs never share files or shop.db.
        /// </summary>
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "backend-site-" + Guid.NewGuid().ToString("N"));
        public readonly SiteHost Host;

        public Site()
        {
            string output = AppDomain.CurrentDomain.BaseDirectory;
            // The site folder from the test output is copied first; then the assemblies go into
            // bin, where ASP.NET loads them.
            Copy(Path.Combine(output, "Site"), Folder);
            Directory.CreateDirectory(Path.Combine(Folder, "bin"));
            // Only .dll and .dll.config files are copied, and they overwrite any copies that came
            // with the site folder.
            foreach (var file in Directory.GetFiles(output).Where(f => f.EndsWith(".dll") || f.EndsWith(".dll.config")))
                File.Copy(file, Path.Combine(Folder, "bin", Path.GetFileName(file)), true);
            // This returns a proxy, and calls on Host run in the new application domain rooted at
            // Folder.
            Host = (SiteHost)ApplicationHost.CreateApplicationHost(typeof(SiteHost), "/", Folder);
        }

        public Response Get(string path, string query = null)
        {
            // The leading slash is trimmed, so "/Log/Find" and "Log/Find" send the same page.
            return Host.Send("GET", path.TrimStart('/'), query, null, null);
        }

        public Response Post(string path, IDictionary<string, string> form, string query = null)
        {
            // Keys and values are URL-encoded and the pairs are joined with "&".
            string body = string.Join("&", form.Select(p => HttpUtility.UrlEncode(p.Key) + "=" + HttpUtility.UrlEncode(p.Value)));
            return Host.Send("POST", path.TrimStart('/'), query, "application/x-www-form-urlencoded", Encoding.UTF8.GetBytes(body));
        }

        public Response PostFile(string path, string field, string fileName, byte[] content)
        {
            // The body is one file part framed by the boundary, and the closing delimiter ends
            // with "--".
            const string boundary = "----backend-test-boundary";
            var stream = new MemoryStream();
            var head = Encoding.UTF8.GetBytes("--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + field + "\"; filename=\"" + fileName
                + "\"\r\nContent-Type: application/octet-stream\r\n\r\n");
            var tail = Encoding.UTF8.GetBytes("\r\n--" + boundary + "--\r\n");
            stream.Write(head, 0, head.Length);
            stream.Write(content, 0, content.Length);
            stream.Write(tail, 0, tail.Length);
            return Host.Send("POST", path.TrimStart('/'), null, "multipart/form-data; boundary=" + boundary, stream.ToArray());
        }

        /// <summary>
        /// File.Copy does not overwrite here, so the target folder is expected to be fresh.
        /// </summary>
        private static void Copy(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (var file in Directory.GetFiles(from))
                File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
            foreach (var folder in Directory.GetDirectories(from))
                Copy(folder, Path.Combine(to, Path.GetFileName(folder)));
        }

        public void Dispose()
        {
            // An IOException, such as from files the site still holds open, is ignored and the
            // folder is left behind.
            try { Directory.Delete(Folder, true); } catch (IOException) { }
        }
    }

    /// <summary>
    /// Binds the "Site" name to one Site fixture, which xUnit creates before the first test in the
    /// collection and disposes after the last.
    /// </summary>
    [CollectionDefinition("Site")]
    public class SiteCollection : ICollectionFixture<Site> { }
}
