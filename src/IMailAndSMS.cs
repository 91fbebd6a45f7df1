// The device's mail and message composers.
public interface IMailAndSMS
{
}
