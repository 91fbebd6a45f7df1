// Decides whether a server's certificate is trusted, for the platform's web requests.
public interface ICertificateValidation
{
}
