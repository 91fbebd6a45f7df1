using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

// Decides whether a server's certificate is trusted, for the platform's web requests.
public interface ICertificateValidation
{
	// The roots and the locally trusted certificates, as PEM text.
	void InitializeCertificates(string roots, string localTrusted);
	void AddRemoteTrustedCertificates(string remoteTrusted);
	bool ValidateServerCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors);
}
