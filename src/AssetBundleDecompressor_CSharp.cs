using System;
using System.IO;

using Utilities;

/// <summary>
/// The managed bundle decompressor (Android ART builds). A packed bundle is LZMA data with its
/// 13-byte header: five bytes of coder properties, then the unpacked size as 8 bytes, little-endian
/// (all ones when unknown, the data then ending with an end marker). A plain bundle starts with '{'
/// (the engine's bundle format, see AssetBundle) and is returned as it is.
/// </summary>
public class AssetBundleDecompressor_CSharp : IDecompressor
{
	private const int HEADER_SIZE = 13;

	public byte[] Decompress(byte[] bundle)
	{
		if (bundle == null)
		{
			return null;
		}

		if (IsPlain(bundle))
		{
			return bundle;
		}

		if (bundle.Length < HEADER_SIZE)
		{
			Log.Error("AssetBundleDecompressor_CSharp: Decompress: The bundle is too short to be packed.");
			return null;
		}

		try
		{
			byte[] properties = new byte[5];
			Array.Copy(bundle, properties, 5);

			long size = 0;
			for (int i = 0; i < 8; i++)
			{
				size |= (long)bundle[5 + i] << (8 * i);
			}

			SevenZip.Compression.LZMA.Decoder decoder = new SevenZip.Compression.LZMA.Decoder();
			decoder.SetDecoderProperties(properties);

			using (MemoryStream input = new MemoryStream(bundle, HEADER_SIZE, bundle.Length - HEADER_SIZE))
			using (MemoryStream output = new MemoryStream())
			{
				decoder.Code(input, output, size);
				return output.ToArray();
			}
		}
		catch (Exception e)
		{
			ErrorSystem.RaiseSoftError(new Exception("AssetBundleDecompressor_CSharp: Decompress: The bundle could not be unpacked: " + e.Message));
			return null;
		}
	}

	private static bool IsPlain(byte[] bundle)
	{
		foreach (byte b in bundle)
		{
			// Leading white space and a UTF-8 byte order mark are skipped.
			if (b == ' ' || b == '\t' || b == '\r' || b == '\n' || b == 0xEF || b == 0xBB || b == 0xBF)
			{
				continue;
			}
			return b == '{';
		}
		return false;
	}
}
