/*
 * Checks the product license through the client licensing tool; the page overload also writes an
 * alert script with the expiry message into the response when the license is not valid.
 */
using System;

using System.Security.Cryptography;
using Sysabex.Utilities.Licensing.ClientLicensing;
using Sysabex.SharePointColumnProtector.Resources;
using System.Web.UI;

namespace Sysabex.SharePointColumnProtector.Business
{
    public static class Trial
    {
        
        public static bool Expired()
        {
            return !ClientLicensingTool.IsValid("SharePoint Column Protector");
        }

        public static bool Expired(Page page)
        {
           if(Trial.Expired())
            {
                string script = String.Format("<script type=\"text/javascript\" > " +
                        "alert('{0}')</script>", Sysabex_SharePointColumnProtector.ProductExpired_message);
                
                // The alert goes straight into the response output, and true then reports the
                // expiry to the caller.
                page.Response.Write(script);
                return true;
            }
            return false;
        }
    }
}
