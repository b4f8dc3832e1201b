/*
 * An exception type with no members of its own.
 */
namespace CylaLia.Client.Net.Exceptions;
public class PropertyNotSetException : Exception
{
  
}
