// Stands in for the web front end of SharePoint/IIS: an HttpListener on 127.0.0.1 that hands each request to ASP.NET
// (System.Web.Hosting.ApplicationHost over the web/ folder) and sends back its status, headers and body.
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Threading;
using System.Web;
using System.Web.Hosting;

namespace SharePointWorkflowServices.Host
{
	/// <summary>
	/// Starts the listener and passes requests to the ASP.NET application domain.
	/// </summary>
	public class Program
	{
		public static void Main(string[] args)
		{
			int port = args.Length > 0 ? int.Parse(args[0]) : 8080;
			string web = Path.GetFullPath(args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ".."));
			AspNetHost host = (AspNetHost)ApplicationHost.CreateApplicationHost(typeof(AspNetHost), "/", web);
			HttpListener listener = new HttpListener();
			listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			listener.Start();
			Console.WriteLine("Listening on http://127.0.0.1:" + port + "/");
			while(true)
			{
				HttpListenerContext ctx = listener.GetContext();
				try
				{
					HttpListenerRequest req = ctx.Request;
					Hashtable headers = new Hashtable();
					foreach(string name in req.Headers.AllKeys)
						headers[name] = req.Headers[name];
					MemoryStream body = new MemoryStream();
					req.InputStream.CopyTo(body);
					string path = Uri.UnescapeDataString(req.Url.AbsolutePath);
					AspNetHost.Reply reply = host.Process(req.HttpMethod, path, req.Url.Query.TrimStart('?'), headers, body.ToArray());
					ctx.Response.StatusCode = reply.Status;
					foreach(string[] h in reply.Headers)
					{
						// The body's length is not copied over, which leaves the listener to frame
						// the body itself.
						if(string.Compare(h[0], "Content-Length", true) != 0)
							ctx.Response.AddHeader(h[0], h[1]);
					}
					ctx.Response.OutputStream.Write(reply.Body, 0, reply.Body.Length);
				}
				catch(Exception ex)
				{
					Console.Error.WriteLine(ex);
					ctx.Response.StatusCode = 500;
				}
				ctx.Response.Close();
			}
		}
	}

	/// <summary>
	/// Lives in the ASP.NET application domain and runs one request through HttpRuntime.
	/// </summary>
	public class AspNetHost : MarshalByRefObject
	{
		[Serializable]
		public class Reply
		{
			public int Status = 200;
			public ArrayList Headers = new ArrayList();
			public byte[] Body;
		}

		public override object InitializeLifetimeService()
		{
			// A null lease keeps this cross-domain object alive for as long as the process runs;
			// with a default lease, remoting could drop it once the lease ran out, and later calls
			// from Main would fail.
			return null;
		}

		public Reply Process(string verb, string path, string query, Hashtable headers, byte[] body)
		{
			Reply reply = new Reply();
			MemoryStream output = new MemoryStream();
			Request request = new Request(verb, path, query, headers, body, reply, output);
			// A thread of its own per request: Mono leaves a swallowed Response.End abort pending on the thread
			Thread thread = new Thread(delegate() { HttpRuntime.ProcessRequest(request); });
			thread.Start();
			request.Done.WaitOne();
			reply.Body = output.ToArray();
			return reply;
		}

		/// <summary>
		/// SimpleWorkerRequest with the verb, headers, body and response overridden.
		/// </summary>
		class Request : SimpleWorkerRequest
		{
			string verb, path;
			Hashtable headers;
			byte[] body;
			Reply reply;
			MemoryStream output;
			public ManualResetEvent Done = new ManualResetEvent(false);

			public Request(string verb, string path, string query, Hashtable headers, byte[] body, Reply reply, MemoryStream output)
				: base(path.TrimStart('/'), query, new StringWriter())
			{
				this.verb = verb; this.path = path; this.headers = headers; this.body = body; this.reply = reply; this.output = output;
			}
			/// <summary>
			/// SimpleWorkerRequest on its own reports GET with no headers or body; these overrides
			/// pass on the listener's verb, headers and body instead.
			/// </summary>
			public override string GetHttpVerbName() { return verb; }
			public override string GetUriPath() { return path; }
			public override string GetFilePath() { return path; }
			public override string GetPathInfo() { return ""; }
			public override string GetRawUrl() { return GetQueryString().Length > 0 ? path + "?" + GetQueryString() : path; }
			public override string GetKnownRequestHeader(int index) { return (string)headers[GetKnownRequestHeaderName(index)]; }
			public override string GetUnknownRequestHeader(string name) { return (string)headers[name]; }
			public override string[][] GetUnknownRequestHeaders()
			{
				ArrayList list = new ArrayList();
				foreach(DictionaryEntry e in headers)
					if(GetKnownRequestHeaderIndex((string)e.Key) < 0)
						list.Add(new string[] { (string)e.Key, (string)e.Value });
				return (string[][])list.ToArray(typeof(string[]));
			}
			public override int GetLocalPort() { return new Uri("http://" + headers["Host"]).Port; }
			public override byte[] GetPreloadedEntityBody() { return body; }
			public override bool IsEntireEntityBodyIsPreloaded() { return true; }
			public override int GetPreloadedEntityBodyLength() { return body.Length; }
			public override int GetTotalEntityBodyLength() { return body.Length; }
			public override void SendStatus(int statusCode, string statusDescription) { reply.Status = statusCode; }
			public override void SendKnownResponseHeader(int index, string value) { reply.Headers.Add(new string[] { GetKnownResponseHeaderName(index), value }); }
			public override void SendUnknownResponseHeader(string name, string value) { reply.Headers.Add(new string[] { name, value }); }
			/// <summary>
			/// Process blocks on Done, so the reply is read only after HttpRuntime signals the end
			/// of the request.
			/// </summary>
			public override void EndOfRequest() { Done.Set(); }
			public override void SendResponseFromMemory(byte[] data, int length) { output.Write(data, 0, length); }
			public override void SendResponseFromFile(string filename, long offset, long length)
			{
				using(FileStream f = File.OpenRead(filename))
				{
					byte[] b = new byte[length];
					f.Seek(offset, SeekOrigin.Begin);
					output.Write(b, 0, f.Read(b, 0, (int)length));
				}
			}
		}
	}
}
