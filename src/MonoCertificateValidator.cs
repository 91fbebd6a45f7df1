// The certificate validator that PluginFactory gives on Mono, whose runtime checks certificates itself.
public class MonoCertificateValidator : ICertificateValidation
{
}
