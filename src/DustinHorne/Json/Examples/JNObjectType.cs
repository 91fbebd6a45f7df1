/*
 * A two-member enum, BaseClass and SubClass, in the JSON examples namespace.
 */
namespace DustinHorne.Json.Examples
{
    public enum JNObjectType
    {
        BaseClass,
        SubClass
    }
}
