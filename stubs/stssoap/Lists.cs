// Stand-in for SharePoint's lists web service base class and its XML element type: GetListItems
// answers the named list's items with the view's fields as ows_ attributes.
using System;
using System.Text;
using System.Web.Services;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Microsoft.SharePoint.SoapServer.SoapXml;

namespace Microsoft.SharePoint.SoapServer
{
    [WebService(Namespace = "http://schemas.microsoft.com/sharepoint/soap/")]
    public class Lists : WebService
    {
        /// <summary>
        /// Every item of the list (by title or id), in the named view or the default one.
        /// </summary>
        [WebMethod]
        public SoapXmlElement GetListItems(string listName, string viewName, SoapXmlElement query, SoapXmlElement viewFields, string rowLimit, SoapXmlElement queryOptions, string webID)
        {
            // This stub ignores query, viewFields, rowLimit, queryOptions and webID and returns
            // every item, whereas SharePoint's Lists service filters by the CAML query, the
            // requested fields and the row limit.
            SPWeb web = SPContext.Current.Web;
            Guid listId;
            SPList list = Guid.TryParse(listName, out listId) ? web.Lists[listId] : web.Lists[listName];
            SPView view = string.IsNullOrEmpty(viewName) ? list.DefaultView : list.Views[new Guid(viewName)];
            StringBuilder rows = new StringBuilder();
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.OmitXmlDeclaration = true;
            using (XmlWriter writer = XmlWriter.Create(rows, settings))
            {
                writer.WriteStartElement("listitems", "http://schemas.microsoft.com/sharepoint/soap/");
                writer.WriteAttributeString("xmlns", "rs", null, "urn:schemas-microsoft-com:rowset");
                writer.WriteAttributeString("xmlns", "z", null, "#RowsetSchema");
                writer.WriteStartElement("rs", "data", "urn:schemas-microsoft-com:rowset");
                writer.WriteAttributeString("ItemCount", list.Items.Count.ToString());
                foreach (SPListItem item in list.Items)
                {
                    writer.WriteStartElement("z", "row", "#RowsetSchema");
                    writer.WriteAttributeString("ows_ID", item.ID.ToString());
                    foreach (string field in view.ViewFields)
                    {
                        writer.WriteAttributeString("ows_" + field, Convert.ToString(item[field]));
                    }
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
            SoapXmlElement result = new SoapXmlElement();
            result.OuterXml = rows.ToString();
            return result;
        }
    }
}

namespace Microsoft.SharePoint.SoapServer.SoapXml
{
    /// <summary>
    /// Carries a piece of XML and serializes as that XML.
    /// </summary>
    public class SoapXmlElement : IXmlSerializable
    {
        public string OuterXml { get; set; }

        public XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(XmlReader reader)
        {
            OuterXml = reader.ReadInnerXml();
        }

        public void WriteXml(XmlWriter writer)
        {
            writer.WriteRaw(OuterXml);
        }
    }
}
