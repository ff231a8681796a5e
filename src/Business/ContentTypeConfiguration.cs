/*
 * Holds an XML-serializable array of ContentType entries under a ContentTypes root. The array is
 * either left for the serializer to fill or built from every content type of a SharePoint list,
 * each one wrapped in a ContentType made from it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Microsoft.SharePoint;

namespace Sysabex.SharePointColumnProtector.Business
{
	[XmlRoot("ContentTypes")]
	public class ContentTypeConfiguration
	{
		private ContentType[] _contentTypes;

		[XmlArray("ContentTypes")]
		[XmlArrayItem("ContentType")]
		public ContentType[] ContentTypes {
			get { return _contentTypes; }
			set { _contentTypes = value; }
		}

		/// <summary>
		/// XmlSerializer needs a parameterless constructor; ContentTypes stays null here.
		/// </summary>
		public ContentTypeConfiguration()
		{
		}
		public ContentTypeConfiguration(SPList spList)
		{
			List<ContentType> contentTypes = new List<ContentType>();
			foreach (SPContentType spContentType in spList.ContentTypes) {
				contentTypes.Add(new ContentType(spContentType));
			}
			ContentTypes = contentTypes.ToArray();
		}
	}
}
