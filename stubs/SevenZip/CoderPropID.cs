// Stand-in for the LZMA SDK's missing pieces: SevenZip.CoderPropID, the names of a coder's settings
// (used by src/SevenZip/ICoder.cs). Written from the callers in src/ and the LZMA algorithm; see README.
namespace SevenZip
{
	public enum CoderPropID
	{
		DictionarySize,
	}
}
