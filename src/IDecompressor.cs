/// <summary>
/// Unpacks a downloaded asset bundle file before it is loaded (PluginFactory.AssetBundleDecompressor).
/// </summary>
public interface IDecompressor
{
	/// <summary>
	/// The bundle's bytes, unpacked; a bundle that is not packed is returned as it is, and one that
	/// cannot be unpacked gives null.
	/// </summary>
	byte[] Decompress(byte[] bundle);
}
