/*
 * Parses a string as a Guid and returns true with the value, or false with Guid.Empty when the
 * Guid constructor throws a SystemException, such as on null or bad format.
 */
using System;
using Microsoft.SharePoint;

namespace Sysabex.SharePointColumnProtector.Business
{
    public static class ParameterValidator
    {
        public static bool IsGuid(string s, out Guid result)
        {
            try
            {
                result = new Guid(s);
                return true;
            }
            catch (SystemException)
            {
                result = System.Guid.Empty;
                return false;
            }
        }
    }
}
