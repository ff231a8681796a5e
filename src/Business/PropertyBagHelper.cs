/*
 * Stores a per-web enabled flag as the string form of a bool in the web's property bag. Reading a
 * missing key writes the default "false" into the bag before returning it, so even GetSCPEnabled
 * can update the web. SetDefaultValues relies on that side effect to seed the key.
 */
using Microsoft.SharePoint;

namespace Sysabex.SharePointColumnProtector.Business
{
    public static class PropertyBagHelper
    {
        #region Constants (2) 

        private const string _scpEnabledKey = "SCPEnabledKey";

        private const string _scpEnabledDefaultValue = "false";

        #endregion Constants 
        #region Methods (5) 

        // Public Methods (2) 

        public static void SetSCPEnabled(SPWeb web, bool value)
        {
            // bool.ToString writes "True" or "False", which bool.Parse in GetSCPEnabled reads back
            // case-insensitively.
            SetPropertyBagValue(web,
                    _scpEnabledKey,
                    value.ToString());
        }

        public static void SetDefaultValues(SPWeb web)
        {
            // Calls the getter only for its side effect of writing the default value when the key
            // is absent.
            if (web.Properties[_scpEnabledKey] == null)
                GetSCPEnabled(web);
        }

        // Private Methods (2) 

        private static void SetPropertyBagValue(SPWeb web, string propertyKey, string value)
        {
            // The current AllowUnsafeUpdates value is saved, turned on for the property write and
            // restored after Properties.Update.
            bool allowUnsafeUpdate = web.AllowUnsafeUpdates;
            web.AllowUnsafeUpdates = true;
            if (web.Properties.ContainsKey(propertyKey))
                web.Properties[propertyKey] = value;
            else
                web.Properties.Add(propertyKey, value);
            web.Properties.Update();
            web.AllowUnsafeUpdates = allowUnsafeUpdate;
        }

        private static string GetPropertyBagValue(SPWeb web, string propertyKey, string defaultValue)
        {
            if (web.Properties[propertyKey] == null)
            {
                SetPropertyBagValue(web, propertyKey, defaultValue);
                return defaultValue;
            }

            return web.Properties[propertyKey];
        }

        public static bool GetSCPEnabled(SPWeb web)
        {
            string propertyBagValue = GetPropertyBagValue(web, _scpEnabledKey, _scpEnabledDefaultValue);
            // bool.Parse throws FormatException for any stored value other than true or false in
            // some letter case.
            return bool.Parse(propertyBagValue);
        }

        #endregion Methods 
    }
}
