// Stand-in for the LZMA SDK's missing pieces: the LZMA decoder (SevenZip.Compression.LZMA.Decoder) of
// the public-domain LZMA algorithm, over the range decoder (RangeCoder.cs) and src/SevenZip's
// BitTreeDecoder, as src/AssetBundleDecompressor_CSharp.cs uses it. The whole output is kept in memory
// and serves as the dictionary. Written from the algorithm's description; see README.
using System.IO;
using SevenZip.Compression.RangeCoder;

namespace SevenZip.Compression.LZMA
{
	public class Decoder : ISetDecoderProperties
	{
		const int NumStates = 12;
		const int NumPosStatesMax = 16;
		const int MatchMinLen = 2;
		const int NumLenToPosStates = 4;
		const int NumPosSlotBits = 6;
		const int StartPosModelIndex = 4;
		const int EndPosModelIndex = 14;
		const int NumFullDistances = 1 << (EndPosModelIndex / 2);
		const int NumAlignBits = 4;

		// Match lengths: 2-9 (low), 10-17 (mid), 18-273 (high), the low and mid trees per position state.
		class LenDecoder
		{
			BitDecoder choice = new BitDecoder();
			BitDecoder choice2 = new BitDecoder();
			readonly BitTreeDecoder[] low = new BitTreeDecoder[NumPosStatesMax];
			readonly BitTreeDecoder[] mid = new BitTreeDecoder[NumPosStatesMax];
			BitTreeDecoder high = new BitTreeDecoder(8);

			public void Init(int numPosStates)
			{
				choice.Init();
				choice2.Init();
				for (int i = 0; i < numPosStates; i++)
				{
					low[i] = new BitTreeDecoder(3);
					low[i].Init();
					mid[i] = new BitTreeDecoder(3);
					mid[i].Init();
				}
				high.Init();
			}

			public uint Decode(RangeCoder.Decoder rc, uint posState)
			{
				if (choice.Decode(rc) == 0)
					return low[posState].Decode(rc);
				if (choice2.Decode(rc) == 0)
					return 8 + mid[posState].Decode(rc);
				return 16 + high.Decode(rc);
			}
		}

		int lc, lp, pb;

		readonly BitDecoder[] isMatch = new BitDecoder[NumStates << 4];
		readonly BitDecoder[] isRep = new BitDecoder[NumStates];
		readonly BitDecoder[] isRepG0 = new BitDecoder[NumStates];
		readonly BitDecoder[] isRepG1 = new BitDecoder[NumStates];
		readonly BitDecoder[] isRepG2 = new BitDecoder[NumStates];
		readonly BitDecoder[] isRep0Long = new BitDecoder[NumStates << 4];
		readonly BitTreeDecoder[] posSlot = new BitTreeDecoder[NumLenToPosStates];
		readonly BitDecoder[] posDecoders = new BitDecoder[NumFullDistances - EndPosModelIndex];
		BitTreeDecoder posAlign = new BitTreeDecoder(NumAlignBits);
		readonly LenDecoder lenDecoder = new LenDecoder();
		readonly LenDecoder repLenDecoder = new LenDecoder();
		BitDecoder[] literals;

		byte[] output;
		long outPos;

		// Five bytes: lc + 9 * (lp + 5 * pb), then the dictionary size, which is not needed here (the whole
		// output is kept).
		public void SetDecoderProperties(byte[] properties)
		{
			if (properties == null || properties.Length < 5)
				throw new InvalidParamException();
			int d = properties[0];
			if (d >= 9 * 5 * 5)
				throw new InvalidParamException();
			lc = d % 9;
			d /= 9;
			lp = d % 5;
			pb = d / 5;
		}

		// Decodes the range-coded stream into outStream: outSize bytes, or up to the end marker when outSize is -1.
		public void Code(Stream inStream, Stream outStream, long outSize)
		{
			Init();
			RangeCoder.Decoder rc = new RangeCoder.Decoder();
			rc.Init(inStream);
			output = new byte[outSize >= 0 ? outSize : 1 << 16];
			outPos = 0;

			uint state = 0, rep0 = 0, rep1 = 0, rep2 = 0, rep3 = 0;
			uint posMask = (1u << pb) - 1;
			while (outSize < 0 || outPos < outSize)
			{
				uint posState = (uint)outPos & posMask;
				if (isMatch[(state << 4) + posState].Decode(rc) == 0)
				{
					Put(DecodeLiteral(rc, state, rep0));
					state = state < 4 ? 0 : state < 10 ? state - 3 : state - 6;
					continue;
				}

				uint len;
				if (isRep[state].Decode(rc) == 1)
				{
					if (outPos == 0)
						throw new DataErrorException();
					if (isRepG0[state].Decode(rc) == 0)
					{
						if (isRep0Long[(state << 4) + posState].Decode(rc) == 0)
						{
							// A single byte from the last distance.
							state = state < 7 ? 9u : 11u;
							Put(GetByte(rep0));
							continue;
						}
					}
					else
					{
						uint distance;
						if (isRepG1[state].Decode(rc) == 0)
							distance = rep1;
						else
						{
							if (isRepG2[state].Decode(rc) == 0)
								distance = rep2;
							else
							{
								distance = rep3;
								rep3 = rep2;
							}
							rep2 = rep1;
						}
						rep1 = rep0;
						rep0 = distance;
					}
					len = repLenDecoder.Decode(rc, posState) + MatchMinLen;
					state = state < 7 ? 8u : 11u;
				}
				else
				{
					rep3 = rep2;
					rep2 = rep1;
					rep1 = rep0;
					len = lenDecoder.Decode(rc, posState) + MatchMinLen;
					state = state < 7 ? 7u : 10u;
					rep0 = DecodeDistance(rc, len);
					if (rep0 == 0xFFFFFFFF)
					{
						if (outSize < 0)
							break;
						throw new DataErrorException();
					}
				}

				if (rep0 >= outPos)
					throw new DataErrorException();
				for (uint i = 0; i < len && (outSize < 0 || outPos < outSize); i++)
					Put(GetByte(rep0));
			}
			outStream.Write(output, 0, (int)outPos);
		}

		void Init()
		{
			InitAll(isMatch);
			InitAll(isRep);
			InitAll(isRepG0);
			InitAll(isRepG1);
			InitAll(isRepG2);
			InitAll(isRep0Long);
			InitAll(posDecoders);
			for (int i = 0; i < NumLenToPosStates; i++)
			{
				posSlot[i] = new BitTreeDecoder(NumPosSlotBits);
				posSlot[i].Init();
			}
			posAlign.Init();
			lenDecoder.Init(1 << pb);
			repLenDecoder.Init(1 << pb);
			literals = new BitDecoder[0x300 << (lc + lp)];
			InitAll(literals);
		}

		static void InitAll(BitDecoder[] models)
		{
			for (int i = 0; i < models.Length; i++)
				models[i].Init();
		}

		// The byte distance + 1 back from the end of the output.
		byte GetByte(uint distance)
		{
			return output[outPos - distance - 1];
		}

		void Put(byte b)
		{
			if (outPos == output.Length)
				System.Array.Resize(ref output, output.Length * 2);
			output[outPos++] = b;
		}

		// Eight bits, each modelled in the context of the ones before. After a match the bits of the byte at
		// the last distance are used as well, until the first bit that differs from it.
		byte DecodeLiteral(RangeCoder.Decoder rc, uint state, uint rep0)
		{
			byte previous = outPos > 0 ? GetByte(0) : (byte)0;
			int context = (int)(((outPos & ((1 << lp) - 1)) << lc) + (previous >> (8 - lc)));
			int start = context * 0x300;
			uint symbol = 1;
			if (state >= 7 && outPos > rep0)
			{
				uint matchByte = GetByte(rep0);
				while (symbol < 0x100)
				{
					uint matchBit = (matchByte >> 7) & 1;
					matchByte <<= 1;
					uint bit = literals[start + ((1 + matchBit) << 8) + symbol].Decode(rc);
					symbol = (symbol << 1) | bit;
					if (bit != matchBit)
						break;
				}
			}
			while (symbol < 0x100)
				symbol = (symbol << 1) | literals[start + symbol].Decode(rc);
			return (byte)symbol;
		}

		// A slot (by length) gives the distance's top two bits and how many follow: modelled in reverse for
		// small distances, else direct bits and the four lowest modelled (align).
		uint DecodeDistance(RangeCoder.Decoder rc, uint len)
		{
			uint lenState = len - MatchMinLen;
			if (lenState > NumLenToPosStates - 1)
				lenState = NumLenToPosStates - 1;
			uint slot = posSlot[lenState].Decode(rc);
			if (slot < StartPosModelIndex)
				return slot;
			int numDirectBits = (int)(slot >> 1) - 1;
			uint distance = (2 | (slot & 1)) << numDirectBits;
			if (slot < EndPosModelIndex)
				return distance + BitTreeDecoder.ReverseDecode(posDecoders, distance - slot - 1, rc, numDirectBits);
			distance += rc.DecodeDirectBits(numDirectBits - NumAlignBits) << NumAlignBits;
			return distance + posAlign.ReverseDecode(rc);
		}
	}
}
