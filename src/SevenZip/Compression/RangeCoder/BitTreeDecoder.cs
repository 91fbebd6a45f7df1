/*
 * Decodes fixed-width symbols bit by bit through a binary tree of adaptive bit models. Decode
 * reads the most significant bit first and ReverseDecode the least significant first.
 */
namespace SevenZip.Compression.RangeCoder
{
  internal struct BitTreeDecoder
  {
    private BitDecoder[] Models;
    private int NumBitLevels;

    public BitTreeDecoder(int numBitLevels)
    {
      NumBitLevels = numBitLevels;
      // Index 0 is never used; the root is at 1 and node m has children 2m and 2m+1.
      Models = new BitDecoder[1 << numBitLevels];
    }

    public void Init()
    {
      for (uint i = 1; i < (1 << NumBitLevels); i++)
        Models[i].Init();
    }

    public uint Decode(Decoder rangeDecoder)
    {
      uint m = 1;
      for (int bitIndex = NumBitLevels; bitIndex > 0; bitIndex--)
        m = (m << 1) + Models[m].Decode(rangeDecoder);
      // After NumBitLevels steps, m carries an extra top bit; with 3 levels and bits 1, 0, 1, m
      // goes 1, 3, 6, 13, and 13 - 8 = 5.
      return m - ((uint)1 << NumBitLevels);
    }

    public uint ReverseDecode(Decoder rangeDecoder)
    {
      uint m = 1;
      uint symbol = 0;
      for (int bitIndex = 0; bitIndex < NumBitLevels; bitIndex++)
      {
        uint bit = Models[m].Decode(rangeDecoder);
        m <<= 1;
        m += bit;
        // Bit i lands at position i, so bits 1, 1, 0 give 3 here but 6 from Decode.
        symbol |= (bit << bitIndex);
      }
      return symbol;
    }

    public static uint ReverseDecode(BitDecoder[] Models, uint startIndex,
        Decoder rangeDecoder, int NumBitLevels)
    {
      uint m = 1;
      uint symbol = 0;
      for (int bitIndex = 0; bitIndex < NumBitLevels; bitIndex++)
      {
        // Same walk over a shared array, with every node offset by startIndex.
        uint bit = Models[startIndex + m].Decode(rangeDecoder);
        m <<= 1;
        m += bit;
        symbol |= (bit << bitIndex);
      }
      return symbol;
    }
  }
}
