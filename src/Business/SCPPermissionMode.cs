/*
 * Two permission kinds, Display and Edit, used when asking which fields a user is denied.
 */
using System.Xml.Serialization;

namespace Sysabex.SharePointColumnProtector.Business
{
	public enum SCPPermissionMode
	{
		Display,
		Edit
	}
}
