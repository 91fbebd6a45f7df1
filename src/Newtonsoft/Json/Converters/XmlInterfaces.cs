/*
 * Internal interfaces extend IXmlNode for an XML declaration and an XML element. Beside them is
 * the enum for date-time serialization modes. A declaration's Version is read-only, while Encoding
 * and Standalone can be set.
 */
namespace Newtonsoft.Json.Converters
{
    internal interface IXmlDeclaration : IXmlNode
    {
        string Version { get; }

        string Encoding { get; set; }

        string Standalone { get; set; }
    }

    internal interface IXmlElement : IXmlNode
    {
        void SetAttributeNode( IXmlNode attribute );

        string GetPrefixOfNamespace( string namespaceURI );
    }

    public enum JsonDateTimeSerializationMode
    {
        Local,
        Utc,
        Unspecified,
        RoundtripKind
    }
}
