/*
 * Overrides the standard Lists web service GetListItems so that it first runs the built-in query,
 * then removes columns the current user may not display. The result is returned unchanged when the
 * feature is not activated, the list's configuration is disabled, the trial has expired, or no
 * field is denied. Otherwise the SOAP result is reparsed as XML, the denied attributes are removed
 * from each z:row element, and the rewritten XML is stored back into the result.
 */
using System;
using System.Xml;
using System.Xml.Xsl;
using System.Collections.Generic;
using Microsoft.SharePoint;
using Microsoft.SharePoint.SoapServer;
using Microsoft.SharePoint.SoapServer.SoapXml;
using System.Web.Services;
using Sysabex.SharePointColumnProtector.Business;
using Microsoft.SharePoint.WebPartPages;

namespace Sysabex.SharePointColumnProtector.Business
{
    [WebService(Namespace = "http://schemas.microsoft.com/sharepoint/soap/")]
    [WebServiceBinding(ConformsTo = System.Web.Services.WsiProfiles.BasicProfile1_1)]
	public class Lists : Microsoft.SharePoint.SoapServer.Lists
	{
        [WebMethod]
        public SoapXmlElement GetListItems(string listName, string viewName, SoapXmlElement query, SoapXmlElement viewFields, string rowLimit, SoapXmlElement queryOptions, string webID)
        {
            // Get query result from the base Lists class
            SoapXmlElement soapResults = base.GetListItems(listName, viewName, query, viewFields, rowLimit, queryOptions, webID);

            //Check SCP feature activation
            if (!FeatureHelper.ScpFeatureActivated(SPContext.Current)) {
                return soapResults;
            }

            SPWeb web = SPContext.Current.Web;
            ContentTypeManager conf = new ContentTypeManager(SPContext.Current.Web, listName);
            if (!conf.Enabled || Trial.Expired()) {
                return soapResults;
            }

            conf.LoadConfiguration();
            // The ows_ prefix matches how GetListItems names row attributes, so a Title column
            // appears as ows_Title.
            List<string> result = conf.GetDeniedFields(web.CurrentUser, SCPPermissionMode.Display, "ows_");

            if (result == null || result.Count == 0) {
                return soapResults;
            }

            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(soapResults.OuterXml);

            XmlNodeList rows = xmlDoc.GetElementsByTagName("z:row");
            foreach (XmlNode row in rows) {
                // Runs backwards so that removing an attribute does not shift the ones still to be
                // checked; with 3 attributes, removing index 2 leaves 0 and 1 in place.
                for (int i = row.Attributes.Count - 1; i >= 0; i--) {
                    if (result.Contains(row.Attributes[i].Name)) {
                        row.Attributes.Remove(row.Attributes[i]);
                    }
                }
            }

            soapResults.OuterXml = xmlDoc.OuterXml;
            return soapResults;
        }
	}
}
