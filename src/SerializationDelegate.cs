/// <summary>
/// A delegate that turns any object into a string.
/// </summary>
public delegate string SerializationDelegate(object data);
