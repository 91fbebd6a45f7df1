// Turns objects into text and back. With noType the text carries no type names, so it can only
// be read back into the declared type.
public interface ISerializationHandler
{
	string Serialize(object source, bool noType = false);

	T Deserialize<T>(string source);
}
