using System;
using System.Net;
using System.Threading;

namespace Utilities
{
	public static class Network
	{
		private const int HEADERS_TIMEOUT = 10000;

		// The kind of network the device is on, from the native plugin.
		public static string ActiveNetworkType
		{
			get { return PluginFactory.UtilityPlugins.ActiveNetworkType; }
		}

		// Asks the server for the headers of the URL (a HEAD request) on a worker thread, and calls back
		// there with them (Last-Modified, Content-Length, ETag...), or with an "error" entry alone.
		public static void AsyncGetHeaders(string url, Action<CaseInsensitiveOrdinalDictionary<string>> callback)
		{
			ThreadPool.QueueUserWorkItem(delegate
			{
				CaseInsensitiveOrdinalDictionary<string> headers = new CaseInsensitiveOrdinalDictionary<string>();
				try
				{
					HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
					request.Method = "HEAD";
					request.Timeout = HEADERS_TIMEOUT;
					using (WebResponse response = request.GetResponse())
					{
						foreach (string key in response.Headers.AllKeys)
						{
							headers[key] = response.Headers[key];
						}
					}
				}
				catch (Exception e)
				{
					headers.Clear();
					headers["error"] = e.Message;
				}
				callback(headers);
			});
		}
	}
}
