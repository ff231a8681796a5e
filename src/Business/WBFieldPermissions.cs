namespace Sysabex.SharePointColumnProtector.Business
{
    #region Using Directives
    using Microsoft.SharePoint;
    using System;
    using System.Collections.Generic;
    using System.Xml;
    using System.IO;
    using System.Text;
    using System.Web;
    using Microsoft.SharePoint.Workflow;
    using Microsoft.SharePoint.Utilities;
    #endregion
    /// <summary>
    /// Provides functions to recieve Field Permissions for current item if a workbox workflow is present
    /// </summary>
    public class WBFieldPermissions
    {
        /// <summary>
        /// Item whose workflows are scanned in the constructor; not read again after construction.
        /// </summary>
        private SPListItem _item;
        /// <summary>
        /// Distinct permission Xmldocuments related to the item
        /// </summary>
        private List<XmlDocument> _docs;
        /// <summary>
        /// SPPrincipals/Loginnames valid for the current user
        /// </summary>
        private List<String> _principals;
        public readonly Boolean IsWorkBox;

        /// <summary>
        /// Initialize a new instance of the workbox class.
        /// </summary>
        public WBFieldPermissions(SPListItem item)
        {
            _item = item;
            SPWorkflowCollection wfcollection = _item.Workflows;
            _docs = new List<XmlDocument>();
            // Each workflow instance may have its own state file, named by its instance id, in the
            // WorkBoxWorkflows folder of the current web.
            for (Int32 i = 0; i < wfcollection.Count; i++)
            {
                SPWorkflow workflow = wfcollection[i];
                String xmlToParse = String.Empty;
                try
                {
                    //We have to allow unsafe updates here because we access another web
                    SPSecurity.RunWithElevatedPrivileges(delegate()
                    {
                        // Site and web are reopened inside the elevated delegate so the file is
                        // read with elevated rights; objects from SPContext keep the caller's
                        // rights.
                        using (SPSite site = new SPSite(SPContext.Current.Site.ID))
                        {
                            site.AllowUnsafeUpdates = true;
                            using (SPWeb web = site.AllWebs[SPContext.Current.Web.ID])
                            {
                                web.AllowUnsafeUpdates = true;
                                // A missing folder or file throws; the empty catch below leaves
                                // xmlToParse empty so that workflow is skipped.
                                xmlToParse = _GetFileStringFromSPFile(web.Folders["WorkBoxWorkflows"].Files[workflow.InstanceId.ToString()]);
                                web.AllowUnsafeUpdates = false;
                            }
                            site.AllowUnsafeUpdates = false;
                        }
                    });
                }
                catch { }
                //Mannual deserialization, XmlSerializer cost a lot overhead :-(
                if (!xmlToParse.Equals(String.Empty) && xmlToParse.IndexOf("WorkBox:") == 0)
                {
                    // Strips the 8-character "WorkBox:" prefix; the rest is URL-token Base64 of
                    // UTF-8 XML, e.g. "WorkBox:PFN0YXRlLz41" becomes "<State/>".
                    xmlToParse = xmlToParse.Substring(8);
                    xmlToParse = WBHtmlDecode(xmlToParse);
                    XmlDocument doc = new XmlDocument();
                    try
                    {
                        // Invalid XML is skipped silently, so one broken state file does not block
                        // the other workflows.
                        doc.LoadXml(xmlToParse);
                        _docs.Add(doc);
                    }
                    catch
                    {
                        //Don't do anything if we have none valid xml
                    }
                }
            }
            //If we have loaded XML-Permission files
            if (_docs.Count > 0)
            {
                // Principals are the current user's login name plus the names of the user's own
                // groups; they are gathered only when at least one document loaded.
                _principals = new List<string>();
                _principals.Add(SPContext.Current.Web.CurrentUser.LoginName);
                for (Int32 i = 0; i < SPContext.Current.Web.CurrentUser.Groups.Count; i++)
                {
                    _principals.Add(SPContext.Current.Web.CurrentUser.Groups[i].Name);
                }
                // IsWorkBox is true only if at least one state document parsed; otherwise every
                // field check returns true.
                IsWorkBox = true;
            }
            else
            {
                IsWorkBox = false;
            }
        }

        /// <summary>
        /// A field is displayed only if every loaded document allows it; the first denying document
        /// ends the loop.
        /// </summary>
        public bool IsListFieldDisplayAllowed(String internalName)
        {
            if (!IsWorkBox)
            {
                return true;
            }
            bool result = true;
            for (Int32 i = 0; i < _docs.Count; i++)
            {
                if (!this._IsDisplayAllowed(internalName, _docs[i]))
                {
                    result = false;
                    break;
                }
            }
            return result;
        }
        /// <summary>
        /// Same rule as display, but each document's EditForm section is evaluated instead of
        /// DispForm.
        /// </summary>
        public bool IsListFieldEditAllowed(String internalName)
        {
            if(!IsWorkBox)
            {
                return true;
            }
            bool result = true;
            for (Int32 i = 0; i < _docs.Count; i++)
            {
                if (!this._IsEditAllowed(internalName, _docs[i]))
                {
                    result = false;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Rules for one document: a field with no ListField node is allowed; an empty Allow allows
        /// everyone; otherwise a principal must appear in Allow, and any principal in Disallow then
        /// denies.
        /// </summary>
        private bool _IsDisplayAllowed(String listFieldInternalName, XmlDocument doc)
        {
            Boolean allowed = false;
            // The internal name is inserted into the XPath unescaped, so a name containing an
            // apostrophe breaks the expression.
            XmlNode node = doc.SelectSingleNode("/State/ListFields/ListField[@Name='" + listFieldInternalName + "']");
            if (node != null)
            {
                // A ListField without DispForm/Allow or DispForm/Disallow gives a null node and
                // throws here.
                String allow = node.SelectSingleNode("./DispForm/Allow").InnerText;
                String disallow = node.SelectSingleNode("./DispForm/Disallow").InnerText;
                if (allow == null || allow.Equals(String.Empty) || allow.Equals(""))
                {
                    allowed = true;
                }
                else
                {
                    for (Int32 i = 0; i < _principals.Count; i++)
                    {
                        // Exact match against the ';'-separated names, so principal "Team" does
                        // not match an Allow text of "Team A;Team B".
                        if (Array.IndexOf(allow.Split(';'), _principals[i]) > -1)
                        {
                            allowed = true;
                            break;
                        }
                    }
                }
                if (allowed && disallow != null && !disallow.Equals(String.Empty) && !disallow.Equals(""))
                {
                    for (Int32 i = 0; i < _principals.Count; i++)
                    {
                        if (Array.IndexOf(disallow.Split(';'), _principals[i]) > -1)
                        {
                            allowed = false;
                            break;
                        }
                    }
                }
            }
            else
            {
                //FieldWithout permissions: Allow by default
                allowed = true;
            }
            return allowed;
        }

        /// <summary>
        /// Mirrors _IsDisplayAllowed using the EditForm section; the Allow, Disallow and name
        /// matching rules are identical.
        /// </summary>
        private bool _IsEditAllowed(String listFieldInternalName, XmlDocument doc)
        {
            Boolean allowed = false;
            XmlNode node = doc.SelectSingleNode("/State/ListFields/ListField[@Name='" + listFieldInternalName + "']");
            if (node != null)
            {
                String allow = node.SelectSingleNode("./EditForm/Allow").InnerText;
                String disallow = node.SelectSingleNode("./EditForm/Disallow").InnerText;
                if (allow == null || allow.Equals(String.Empty) || allow.Equals(""))
                {
                    allowed = true;
                }
                else
                {
                    for (Int32 i = 0; i < _principals.Count; i++)
                    {
                        if (Array.IndexOf(allow.Split(';'), _principals[i]) > -1)
                        {
                            allowed = true;
                            break;
                        }
                    }
                }
                if (allowed && disallow != null && !disallow.Equals(String.Empty) && !disallow.Equals(""))
                {
                    for (Int32 i = 0; i < _principals.Count; i++)
                    {
                        if (Array.IndexOf(disallow.Split(';'), _principals[i]) > -1)
                        {
                            allowed = false;
                            break;
                        }
                    }
                }
            }
            else
            {
                //FieldWithout permissions: Allow by default
                allowed = true;
            }
            return allowed;
        }

        /// <summary>
        /// Reads a SPFile with UTF8 encoding
        /// </summary>
        /// <param name="file">File to read</param>
        /// <returns>File-Content</returns>
        private string _GetFileStringFromSPFile(SPFile file)
        {
            Byte[] bytes = file.OpenBinary();
            return System.Text.Encoding.UTF8.GetString(bytes);
        }

        /// <summary>
        /// Performs UTF8 encoding and url-safe base64 encoding 
        /// equivalent to javascript-function WB_URLEncode
        /// Please make sure any changes are in sync with the respective javascript encoding function
        /// </summary>
        public static string WBHtmlEncode(string stringToEncode)
        {
            // Output uses '-' and '_' in place of '+' and '/', and ends with a digit for the
            // padding count instead of '=' characters.
            return HttpServerUtility.UrlTokenEncode(System.Text.Encoding.UTF8.GetBytes(stringToEncode));
        }

        /// <summary>
        /// Performs UTF8 and Base64 decoding with url-safe padding
        /// equivalent to javascript-function WB_URLDecode
        /// Please make sure any changes are in sync with the respective javascript decoding function
        /// </summary>
        public static string WBHtmlDecode(string stringToDecode)
        {
            // Reverse of WBHtmlEncode; the last character must be the padding-count digit.
            return System.Text.Encoding.UTF8.GetString(HttpServerUtility.UrlTokenDecode(stringToDecode));
        }
    }
}
