/*
 * Central store of paths, query-string keys and SharePoint field names. Relative paths are built
 * from one layouts folder, so changing ScpLayoutRelativeUrl moves every derived page, control and
 * image URL. Icon URLs with a "~/" prefix are application-relative, while MenuActionIconUrl has no
 * prefix. The field-name arrays group columns into title, metadata and file sets.
 */
using System.Collections.Generic;

namespace Sysabex.SharePointColumnProtector.Business
{
	public static class GlobalConstants
	{
		/// <summary>
		/// Base of every derived path below; const concatenation is resolved at compile time.
		/// </summary>
		private const string ScpLayoutRelativeUrl = @"_layouts/Sysabex.SharePointColumnProtector/";
		private const string ScpImgRelativeUrl = ScpLayoutRelativeUrl + @"img/";
		private const string ScpUserControlsRelativeUrl = ScpLayoutRelativeUrl + @"UserControls/";
		private const string ColumnPermissionItemControlFileName = "ColumnPermissionItem.ascx";
		private const string AdminAspxRelativeUrl = @"admin.aspx";
		private const string ContentTypeAspxFileName = "ContentType.aspx";

		internal const string MenuActionIconUrl = ScpImgRelativeUrl + "scpmenuaction.gif";
		internal const string MemberDownloadIconUrl = "~/" + ScpImgRelativeUrl + "scpmemberdl.gif";
		internal const string CheckAllIconUrl = "~/" + ScpImgRelativeUrl + "scpCHECKALL.GIF";
		internal const string CopyPermissionsIconUrl = "~/" + ScpImgRelativeUrl + "scpCopyPermissions.gif";

		/// <summary>
		/// Resolves to
		/// _layouts/Sysabex.SharePointColumnProtector/UserControls/ColumnPermissionItem.ascx.
		/// </summary>
		internal const string ColumnPermissionItemUrl = ScpUserControlsRelativeUrl + ColumnPermissionItemControlFileName;
		internal const string AdminPageUrl = ScpLayoutRelativeUrl + AdminAspxRelativeUrl;
		/// <summary>
		/// Public const, so other assemblies embed this value when they are compiled and keep the
		/// old one until they are rebuilt.
		/// </summary>
		public const string ContentTypeAspxRelativeUrl = ScpLayoutRelativeUrl + ContentTypeAspxFileName;
		/// <summary>
		/// Query-string key names; AdminAction uses List and Source to build the link to the admin
		/// page.
		/// </summary>
		internal const string QueryListKey = "List";
		internal const string ModeKey = "mode";
		internal const string SourceKey = "Source";
		internal const string ContentTypeIdKey = "ctId";

		internal const string SystemAccountName = @"SHAREPOINT\system";

		//Never change SharePoint GUIDs
		internal const string ScpFeatureId = "B5367BEA-0E97-4743-9216-19B90240F105";
		internal const string TitleFieldId = "fa564e0f-0c70-4ab9-b863-0177e6ddd247";

		internal const string TitleField = "Title";
		internal const string LinkTitleNoMenuField = "LinkTitleNoMenu";
		internal const string LinkTitleField = "LinkTitle";

		internal const string CreatedFieldId = "8c06beca-0777-48f7-91c7-6da68bc07b69";

		internal const string CreatedField = "Created";
		internal const string ModifiedField = "Modified";
		internal const string AuthorField = "Author";
		internal const string EditorField = "Editor";
		internal const string UiVersionStringField = "_UIVersionString";
		/// <summary>
		/// _x0020_ is how SharePoint internal names encode a space.
		/// </summary>
		internal const string CreatedByField = "Created_x0020_By";
		internal const string CreatedDateField = "Created_x0020_Date";
		internal const string ModifiedByField = "Modified_x0020_By";

		internal const string FileLeafRefFieldId = "8553196d-ec8d-4564-9861-3dbe931050c8";

		internal const string FileRefField = "FileRef";
		internal const string LinkFilenameField = "LinkFilename";
		internal const string LinkFilenameNoMenuField = "LinkFilenameNoMenu";

		internal static string[] TitleFieldNames = new string[] { TitleField, LinkTitleNoMenuField, LinkTitleField };

		/// <summary>
		/// Eight names, holding both the plain Created/Modified/Author/Editor names and the
		/// space-encoded Created By, Created Date and Modified By forms.
		/// </summary>
		internal static string[] MetadataFieldNames = new string[] { CreatedField, ModifiedField, AuthorField, EditorField, UiVersionStringField, CreatedByField, ModifiedByField, CreatedDateField };

		internal static string[] FileFieldNames = new string[] { FileRefField, LinkFilenameField, LinkFilenameNoMenuField };
	}
}
