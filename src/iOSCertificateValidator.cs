using System;
using System.Net;
using System.Net.Security;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Collections;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Text.RegularExpressions;
using Utilities;

/// <summary>
/// Validator for iOS device server certificates.
/// </summary>
public class iOSCertificateValidator : ICertificateValidation
{
	#region native methods
	[DllImport("__Internal")]
	private static extern bool verifySSLCertificateAgainstHostname(string base64CertData, string hostname);
	#endregion

    /// <summary>
    /// Acquire a mutex to block until we're done with accepted certificate processing.
    /// </summary>
	private static Mutex validationMutex = new Mutex();
	
	/// <summary>
	/// Gets the accepted certificates and their corresponding host name patterns.
	/// </summary>
	/// <value>Dictionary of certificate hash to the accepted host name pattern.</value>
	private static Dictionary<string, string> Accepted
	{
		get
		{
			// The cache is static, so accepted hashes are shared by every validator instance and
			// last for the whole process.
			if (_accepted == null)
			{
				_accepted = new Dictionary<string, string>();
			}
			return _accepted;
		}
	}

	/// <summary>
    /// Internal map of accepted certificate hashes to the host names they were
    /// accepted for.
    /// </summary>
    private static Dictionary<string, string> _accepted;
	
	/// <summary>
	/// Container for deserializing untrusted certificate arrays using
	/// JSON array syntax.
	/// </summary>
	private SerializationHandler serializationHandler = new SerializationHandler();
	
	public void InitializeCertificates(string roots, string localTrusted)
	{
		//Not much that needs to initialize here; this is used for platforms that have
		//limited CertificatePolicy functionality.
	}
	
	public void AddRemoteTrustedCertificates(string remoteTrusted)
	{
		//Not much that needs to initialize here; this is used for platforms that have
		//limited CertificatePolicy functionality.
	}
	
    /// <summary>
    /// Method to verify a (possibly untrusted) chain of X.509 certificates against a client's hostname.
    /// </summary>
    /// <returns><c>true</c>, if server certificate could be validated against the hostname of the request, <c>false</c> otherwise.</returns>
    /// <param name="sender">Sender.</param>
    /// <param name="certificate">Certificate.</param>
    /// <param name="chain">Chain.</param>
    /// <param name="sslPolicyErrors">SSL policy errors.</param>
	public bool ValidateServerCertificate(
	    object sender,
	    System.Security.Cryptography.X509Certificates.X509Certificate certificate,
	    System.Security.Cryptography.X509Certificates.X509Chain chain,
	    System.Net.Security.SslPolicyErrors sslPolicyErrors)
    {
        // Only HttpWebRequest senders are supported, because the request host is needed for
        // matching. Any other sender is rejected. A null sender would throw on GetType while
        // logging.
        if (!(sender is HttpWebRequest))
        {
            Log.Error("Unsupported SSL sender class '{0}'; we should look into this",
                sender.GetType().ToString());
            return false;
        }

        HttpWebRequest request = (HttpWebRequest) sender;

		string targetPattern = null;
		
        //See if we've already evaluated this CA certificate for the requested host; the cache is
        //read under its lock, because another validation may be adding to it.
        lock (Accepted)
        {
			if (Accepted.TryGetValue(certificate.GetCertHashString(), out targetPattern) &&
				Regex.IsMatch(request.RequestUri.Host, "^" + Regex.Escape(targetPattern).Replace("\\*\\.", "[^.]*\\.?").Replace("\\?", ".") + "$")) {
				Log.Debug(string.Format("(iOSCertificateValidator accepting '{0}' as match for '{1}' based on previous result)",
					request.RequestUri.Host, targetPattern));
				return true;
			}
        }
		
        //...and mark there can't be two certificate validation calls running at the same time.
        //Doing so could lead to incorrect validation or crashes.
        if (!validationMutex.WaitOne(60000))
        {
            Log.Warning("...timed out waiting for validationMutex in iOSCertificateValidator::ValidateServerCertificate");
            return false;
        }

		// Another thread may have cached this certificate while this one was waiting, so the check
		// is repeated while holding the lock.
		if (Accepted.TryGetValue(certificate.GetCertHashString(), out targetPattern) &&
		Regex.IsMatch(request.RequestUri.Host, "^" + Regex.Escape(targetPattern).Replace("\\*\\.", "[^.]*\\.?").Replace("\\?", ".") + "$"))
		{
			Log.Debug(string.Format("(iOSCertificateValidator (synchronized) accepting '{0}' as match for '{1}' based on previous result)",
				request.RequestUri.Host, targetPattern));
			validationMutex.ReleaseMutex();
			return true;
		}
		
        string debugStr = string.Empty;
        debugStr += string.Format("CertificatePolicy::ValidateServerCertificate request hostname: {0}{1}", request.RequestUri.Host, Environment.NewLine);
        debugStr += string.Format("({0} certificates in chain)", chain.ChainElements.Count);

		//for platforms that compile the JSON lib, we'll have to cast the array type, but not for iOS
		ArrayList certsList = new ArrayList();
		// Each chain element is exported as DER and Base64-encoded. The native verifier receives
		// the whole chain as one serialized JSON array.
		foreach (X509ChainElement element in chain.ChainElements)
		{
			certsList.Add(Convert.ToBase64String(element.Certificate.Export(X509ContentType.Cert)));
		}

		string serializedString = serializationHandler.Serialize(certsList, false);

        // The trust decision is made by the device's native verifier against the request host. The
        // sslPolicyErrors reported by Mono are not consulted.
        bool ret = verifySSLCertificateAgainstHostname(serializedString, request.RequestUri.Host);

        if (ret) {
            debugStr += "...Accepting";
            Log.Debug(debugStr);
            
            //Cache the resulting accepted request URI (don't accept a different hostname for the same CA that did go through verification)
            try
            {
				//Cache the certificate's DNS name as the accepted host pattern
				X509Certificate2 c = new X509Certificate2(certificate);
				// The certificate's DNS name, not the requested host, is cached, so later hosts
				// are matched against the name the certificate claims.
				string commonName = c.GetNameInfo(X509NameType.DnsName, false);
				
				Log.Debug(string.Format("Adding {0} as hostname for hash '{1}'", commonName, certificate.GetCertHashString()));
				// Add throws if the hash is already cached. That exception is caught below, and
				// the connection is still accepted.
				lock (Accepted)
				{
					Accepted.Add(certificate.GetCertHashString(), commonName);
				}
			}
			catch (Exception e)
			{
				Log.Error(string.Format("iOSCertificateValidator - Error adding result to trusted cache: '{0}'", e.Message));
			}
			
            // The mutex is released on every return path after it is acquired. Returning without
            // releasing it would block all later validations until they time out.
            validationMutex.ReleaseMutex();
            return ret;
        }
        else
        {
            debugStr += "...Rejecting";
            Log.Warning(debugStr);
        }
        
        validationMutex.ReleaseMutex();
        return ret;
    }
}
