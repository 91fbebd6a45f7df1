using System;
using System.Collections.Generic;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text.RegularExpressions;
using Utilities;

// Validator for platforms whose runtime checks certificates itself (Mono): what the runtime trusts is
// accepted, and a chain that fails only for want of a known root is accepted when it holds one of the
// certificates given as trusted.
public class MonoCertificateValidator : ICertificateValidation
{
	private static readonly Regex PEM_BLOCK = new Regex("-----BEGIN CERTIFICATE-----(.*?)-----END CERTIFICATE-----", RegexOptions.Singleline);

	private readonly HashSet<string> trusted = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

	public void InitializeCertificates(string roots, string localTrusted)
	{
		AddTrusted(roots);
		AddTrusted(localTrusted);
	}

	public void AddRemoteTrustedCertificates(string remoteTrusted)
	{
		AddTrusted(remoteTrusted);
	}

	public bool ValidateServerCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
	{
		if (sslPolicyErrors == SslPolicyErrors.None)
		{
			return true;
		}
		if (sslPolicyErrors == SslPolicyErrors.RemoteCertificateChainErrors && chain != null)
		{
			lock (trusted)
			{
				foreach (X509ChainElement element in chain.ChainElements)
				{
					if (trusted.Contains(element.Certificate.Thumbprint))
					{
						return true;
					}
				}
			}
		}
		Log.Warning(string.Format("MonoCertificateValidator: Rejecting the certificate \"{0}\": {1}", certificate == null ? "null" : certificate.Subject, sslPolicyErrors));
		return false;
	}

	private void AddTrusted(string pem)
	{
		if (string.IsNullOrEmpty(pem))
		{
			return;
		}
		foreach (Match block in PEM_BLOCK.Matches(pem))
		{
			try
			{
				X509Certificate2 cert = new X509Certificate2(Convert.FromBase64String(Regex.Replace(block.Groups[1].Value, @"\s", string.Empty)));
				lock (trusted)
				{
					trusted.Add(cert.Thumbprint);
				}
			}
			catch (Exception e)
			{
				Log.Error("MonoCertificateValidator: AddTrusted: Could not read a certificate: " + e.Message);
			}
		}
	}
}
