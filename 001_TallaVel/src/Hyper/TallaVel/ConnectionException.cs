using System;

namespace Hyper.TallaVel
{

/// <summary>
/// Summary description for ConnectionException.
/// </summary>
public class ConnectionException : Exception
{
   public ConnectionException(string Message) : base (Message)
   {
   }
}

}
