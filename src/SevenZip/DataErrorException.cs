/*
 * Exception carrying the fixed message "Data Error" and nothing else.
 */
namespace SevenZip
{
  class DataErrorException : System.ApplicationException
  {
    public DataErrorException() : base("Data Error") { }
  }
}
