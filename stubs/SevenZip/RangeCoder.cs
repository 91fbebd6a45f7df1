// Stand-in for the LZMA SDK's missing pieces: the range decoder of the LZMA algorithm (a public-domain
// algorithm), Decoder and BitDecoder, as src/SevenZip/Compression/RangeCoder/BitTreeDecoder.cs calls
// them. Written from the algorithm's description; see README.
using System.IO;

namespace SevenZip.Compression.RangeCoder
{
	public class Decoder
	{
		// Below this the range takes in another byte of input.
		internal const uint TopValue = 1u << 24;

		internal uint Range;
		internal uint Code;
		Stream stream;

		// The stream starts with five bytes: a zero, then the first four bytes of the code.
		public void Init(Stream stream)
		{
			this.stream = stream;
			Code = 0;
			Range = 0xFFFFFFFF;
			for (int i = 0; i < 5; i++)
				Code = (Code << 8) | ReadByte();
		}

		internal void Normalize()
		{
			while (Range < TopValue)
			{
				Code = (Code << 8) | ReadByte();
				Range <<= 8;
			}
		}

		// Bits of equal probability, most significant first.
		public uint DecodeDirectBits(int numTotalBits)
		{
			uint result = 0;
			for (int i = 0; i < numTotalBits; i++)
			{
				Range >>= 1;
				uint bit = 0;
				if (Code >= Range)
				{
					Code -= Range;
					bit = 1;
				}
				result = (result << 1) | bit;
				Normalize();
			}
			return result;
		}

		uint ReadByte()
		{
			int b = stream.ReadByte();
			if (b < 0)
				throw new DataErrorException();
			return (uint)b;
		}
	}

	// One adaptive bit: the probability of a 0, in 11 bits, moved by a 32nd of the distance on each bit.
	public struct BitDecoder
	{
		const int NumBitModelTotalBits = 11;
		const uint BitModelTotal = 1u << NumBitModelTotalBits;
		const int NumMoveBits = 5;

		uint prob;

		public void Init()
		{
			prob = BitModelTotal >> 1;
		}

		public uint Decode(Decoder rangeDecoder)
		{
			uint bound = (rangeDecoder.Range >> NumBitModelTotalBits) * prob;
			uint bit;
			if (rangeDecoder.Code < bound)
			{
				rangeDecoder.Range = bound;
				prob += (BitModelTotal - prob) >> NumMoveBits;
				bit = 0;
			}
			else
			{
				rangeDecoder.Range -= bound;
				rangeDecoder.Code -= bound;
				prob -= prob >> NumMoveBits;
				bit = 1;
			}
			rangeDecoder.Normalize();
			return bit;
		}
	}
}
