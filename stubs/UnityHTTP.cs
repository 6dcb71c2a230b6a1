// Stand-in for the UnityHTTP library (not its code): HTTP.Request makes a real request through
// HttpClient, with outside hosts pointed at this machine by WWW.hostOverride (see WWW.Redirect).
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace HTTP
{
	public class Response
	{
		public string Text;
	}

	public class Request
	{
		readonly string method;
		readonly string uri;
		readonly List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>();

		public Request(string method, string uri)
		{
			this.method = method;
			this.uri = uri;
		}

		public bool isDone { get; private set; }
		public Response response { get; private set; }

		public void AddHeader(string name, string value)
		{
			headers.Add(new KeyValuePair<string, string>(name, value));
		}

		public void Send()
		{
			HttpRequestMessage message = new HttpRequestMessage(new HttpMethod(method.ToUpperInvariant()), UnityEngine.WWW.Redirect(uri, out string originalHost));
			if (originalHost != null) { message.Headers.TryAddWithoutValidation(UnityEngine.WWW.OriginalHostHeader, originalHost); }
			foreach (KeyValuePair<string, string> header in headers)
			{
				message.Headers.TryAddWithoutValidation(header.Key, header.Value);
			}
			UnityEngine.Host.TrackRequest(Run(message));
		}

		async Task Run(HttpRequestMessage message)
		{
			try
			{
				using (HttpResponseMessage answer = await UnityEngine.WWW.client.SendAsync(message))
				{
					response = new Response { Text = await answer.Content.ReadAsStringAsync() };
				}
			}
			catch (Exception)
			{
				response = new Response { Text = string.Empty };
			}
			isDone = true;
		}
	}
}
