/// <summary>
/// The native plugin's bundle decompressor (every build but Android ART). This build has no native
/// plugin, so it hands the work on to the managed one, which reads the same format.
/// </summary>
public class AssetBundleDecompressor_CPP : IDecompressor
{
	private readonly AssetBundleDecompressor_CSharp managed = new AssetBundleDecompressor_CSharp();

	public byte[] Decompress(byte[] bundle)
	{
		return managed.Decompress(bundle);
	}
}
