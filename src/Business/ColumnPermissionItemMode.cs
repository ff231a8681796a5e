/*
 * Enumerates three item modes: Header, Item and AlternatingItem.
 */
using System.Xml.Serialization;

namespace Sysabex.SharePointColumnProtector.Business
{
    public enum ColumnPermissionItemMode
    {
        Header,
        Item,
        AlternatingItem
    }
}
