/*
 * Exception subclass whose two constructors only pass a message, and optionally an inner
 * exception, to Exception.
 */
using System;

namespace ML
{
  public class LicenseFaultException : Exception
  {
    public LicenseFaultException(string strMessage) : base(strMessage)
        {
    }
    public LicenseFaultException(string strMessage, Exception exInner) : base(strMessage, exInner)
        {
    }
    }
}
