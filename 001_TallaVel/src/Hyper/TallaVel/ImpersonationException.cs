using System;

namespace Hyper.TallaVel
{

/// <summary>
/// Summary description for ImpersonationException.
/// </summary>
public class ImpersonationException : Exception
{
   public ImpersonationException(string Message) : base (Message)
   {
   }
}

}
