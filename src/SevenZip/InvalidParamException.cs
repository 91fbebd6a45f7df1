/*
 * Exception carrying the fixed message "Invalid Parameter" and nothing else.
 */
namespace SevenZip
{
  class InvalidParamException : System.ApplicationException
  {
    public InvalidParamException() : base("Invalid Parameter") { }
  }
}
