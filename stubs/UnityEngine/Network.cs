// Stand-in for the Unity engine (UnityEngine): WWW, real HTTP GET/POST and file:// reads on a worker
// thread; and Ping, a real echo sent to this machine (127.0.0.1, or the address in the environment
// variable STANDIN_PING_ADDRESS) whatever address the code gives it. Written from the callers in src/; see README.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace UnityEngine
{
	public sealed class WWW : IDisposable
	{
		readonly object sync = new object();
		volatile bool done;
		byte[] data;
		string errorText;
		Texture2D textureValue;

		public string url { get; private set; }

		public WWW(string url) : this(url, null, null)
		{
		}

		public WWW(string url, byte[] postData, Dictionary<string, string> requestHeaders)
		{
			this.url = url;
			var worker = new Thread(() => Fetch(postData, requestHeaders)) { IsBackground = true, Name = "WWW " + url };
			worker.Start();
		}

		void Fetch(byte[] postData, Dictionary<string, string> requestHeaders)
		{
			try
			{
				Uri uri;
				if (!Uri.TryCreate(url, UriKind.Absolute, out uri))
					throw new WebException("Malformed URL: " + url);
				if (uri.IsFile)
				{
					data = File.ReadAllBytes(uri.LocalPath);
					return;
				}
				var request = (HttpWebRequest)WebRequest.Create(uri);
				request.Timeout = 60000;
				if (requestHeaders != null)
					foreach (KeyValuePair<string, string> h in requestHeaders)
						if (h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase))
							request.ContentType = h.Value;
						else
							request.Headers[h.Key] = h.Value;
				if (postData != null)
				{
					request.Method = "POST";
					if (request.ContentType == null)
						request.ContentType = "application/x-www-form-urlencoded";
					using (Stream body = request.GetRequestStream())
						body.Write(postData, 0, postData.Length);
				}
				using (var response = (HttpWebResponse)request.GetResponse())
				{
					Read(response);
				}
			}
			catch (WebException e)
			{
				var response = e.Response as HttpWebResponse;
				if (response != null)
				{
					Read(response);
					errorText = (int)response.StatusCode + " " + response.StatusDescription;
				}
				else
					errorText = e.Message;
			}
			catch (Exception e)
			{
				errorText = e.Message;
			}
			finally
			{
				done = true;
			}
		}

		void Read(HttpWebResponse response)
		{
			using (Stream stream = response.GetResponseStream())
			using (var memory = new MemoryStream())
			{
				stream.CopyTo(memory);
				data = memory.ToArray();
			}
		}

		public bool isDone { get { return done; } }
		public string error { get { return done ? errorText : null; } }

		public byte[] bytes
		{
			get { return done && data != null ? data : new byte[0]; }
		}

		public string text
		{
			get
			{
				byte[] b = bytes;
				int start = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(b, start, b.Length - start);
			}
		}

		public Texture2D texture
		{
			get
			{
				lock (sync)
				{
					if (textureValue == null)
					{
						textureValue = new Texture2D(2, 2);
						textureValue.LoadImage(bytes);
					}
					return textureValue;
				}
			}
		}

		public AudioClip audioClip
		{
			// The downloaded bytes are not decoded. The clip is always empty with length zero,
			// unlike Unity, which builds the clip from the audio data.
			get { return AudioClip.Create(Path.GetFileNameWithoutExtension(url), 0, 1, 44100, false, false); }
		}

		/// <summary>
		/// Disposing neither aborts the worker's download nor frees its data, as Unity's does.
		/// </summary>
		public void Dispose()
		{
		}
	}

	public sealed class Ping
	{
		volatile bool done;
		int roundTrip = -1;

		public Ping(string address)
		{
			string target = Environment.GetEnvironmentVariable("STANDIN_PING_ADDRESS");
			if (string.IsNullOrEmpty(target))
				target = "127.0.0.1";
			var worker = new Thread(() =>
			{
				try
				{
					using (var sender = new System.Net.NetworkInformation.Ping())
					{
						System.Net.NetworkInformation.PingReply reply = sender.Send(IPAddress.Parse(target), 1000);
						if (reply.Status == System.Net.NetworkInformation.IPStatus.Success)
							roundTrip = (int)reply.RoundtripTime;
					}
				}
				catch (Exception)
				{
					roundTrip = -1;
				}
				done = true;
			}) { IsBackground = true, Name = "Ping" };
			worker.Start();
		}

		public bool isDone { get { return done; } }
		public int time { get { return done ? roundTrip : -1; } }
	}
}
