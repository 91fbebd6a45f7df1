/*
 * Interfaces for coders. Progress is reported as input and output sizes. Coder properties are set
 * from arrays of ids and values, decoder properties from bytes, and properties can be written to a
 * stream.
 */
using System.IO;

namespace SevenZip
{
    public interface ICodeProgress
    {
        void SetProgress( long inSize, long outSize );
    }

    public interface ISetCoderProperties
    {
        void SetCoderProperties( CoderPropID[] propIDs, object[] properties );
    }

    public interface ISetDecoderProperties
    {
        void SetDecoderProperties( byte[] properties );
    }

    public interface IWriteCoderProperties
    {
        void WriteCoderProperties( Stream outStream );
    }
}
