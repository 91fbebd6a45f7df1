/*
 * WebClient whose requests get a fixed timeout and, optionally, a forced GET or POST method with a
 * body written while the request is built.
 */
using System;
using System.Net;

/// <summary>
/// Adds timeout to the webclient.
/// </summary>
public class CoreWebClient : WebClient
{
	/// <summary>
	/// Defines the standard HTTP methods
	/// </summary>
	public enum HTTPMethod
	{
		NONE,
		GET,
		POST
	}

	public int Timeout;

	public HTTPMethod httpMethod;

	public byte[] postData;

	/// <summary>
	/// Timeout is in milliseconds, so the default is 4 seconds.
	/// </summary>
	public CoreWebClient () : this (4000, HTTPMethod.NONE, null)
	{
		
	}

	public CoreWebClient (int timeout, HTTPMethod method = HTTPMethod.NONE, byte[] postData = null) : base()
	{
		Timeout = timeout;
		this.httpMethod = method;
		this.postData = postData;
	}


	protected override WebRequest GetWebRequest (Uri uri)
	{
		WebRequest w = base.GetWebRequest (uri);

		if (httpMethod == HTTPMethod.GET || httpMethod == HTTPMethod.POST) {
			w.Method = httpMethod.ToString ();

			Utilities.Log.Debug("httpMethod = " + httpMethod.ToString());

			// ContentLength has to be set before the request stream is opened; the body is written
			// here, as the request is being built.
			if (w.Method == "POST" && postData != null) {

				w.ContentLength = postData.Length;

				using (var stream = w.GetRequestStream ()) {
					stream.Write (postData, 0, postData.Length);
				}

			}
		}


		Utilities.Log.Debug("SETTING TIMEOUT");

		if (w != null) {
			w.Timeout = Timeout;
		}

		return w;
	}
}
