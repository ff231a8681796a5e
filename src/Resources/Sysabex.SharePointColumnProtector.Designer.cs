namespace Sysabex.SharePointColumnProtector.Resources
{
    /// <summary>
    /// A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class Sysabex_SharePointColumnProtector
    {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Sysabex_SharePointColumnProtector()
        {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Sysabex.SharePointColumnProtector.Resources.Sysabex.SharePointColumnProtector", typeof(Sysabex_SharePointColumnProtector).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static string AdminAction_Desc
        {
            get { return ResourceManager.GetString("AdminAction_Desc", resourceCulture); }
        }

        internal static string AdminAction_Text
        {
            get { return ResourceManager.GetString("AdminAction_Text", resourceCulture); }
        }

        internal static string AdminAspx_BtnResetSettings_Confirmation
        {
            get { return ResourceManager.GetString("AdminAspx_BtnResetSettings_Confirmation", resourceCulture); }
        }

        internal static string AdminAspx_BtnResetSettings_Text
        {
            get { return ResourceManager.GetString("AdminAspx_BtnResetSettings_Text", resourceCulture); }
        }

        internal static string AdminAspx_lbnTurnOffAllText
        {
            get { return ResourceManager.GetString("AdminAspx_lbnTurnOffAllText", resourceCulture); }
        }

        internal static string AdminAspx_lbnTurnOffAllToolTip
        {
            get { return ResourceManager.GetString("AdminAspx_lbnTurnOffAllToolTip", resourceCulture); }
        }

        internal static string AdminAspx_lbnTurnOnAllText
        {
            get { return ResourceManager.GetString("AdminAspx_lbnTurnOnAllText", resourceCulture); }
        }

        internal static string AdminAspx_lbnTurnOnAllToolTip
        {
            get { return ResourceManager.GetString("AdminAspx_lbnTurnOnAllToolTip", resourceCulture); }
        }

        internal static string AdminAspx_litPageDesc
        {
            get { return ResourceManager.GetString("AdminAspx_litPageDesc", resourceCulture); }
        }

        internal static string AdminAspx_litPageShortDesc
        {
            get { return ResourceManager.GetString("AdminAspx_litPageShortDesc", resourceCulture); }
        }

        internal static string AdminAspx_litPageTitle
        {
            get { return ResourceManager.GetString("AdminAspx_litPageTitle", resourceCulture); }
        }

        internal static string AdminAspx_sgvContentTypeList_NameHeader
        {
            get { return ResourceManager.GetString("AdminAspx_sgvContentTypeList_NameHeader", resourceCulture); }
        }

        internal static string AdminAspx_sgvContentTypeList_StatusHeader
        {
            get { return ResourceManager.GetString("AdminAspx_sgvContentTypeList_StatusHeader", resourceCulture); }
        }

        internal static string ContentType_AvailableOffActionText
        {
            get { return ResourceManager.GetString("ContentType_AvailableOffActionText", resourceCulture); }
        }

        internal static string ContentType_AvailableOffDesc
        {
            get { return ResourceManager.GetString("ContentType_AvailableOffDesc", resourceCulture); }
        }

        internal static string ContentType_AvailableOnActionText
        {
            get { return ResourceManager.GetString("ContentType_AvailableOnActionText", resourceCulture); }
        }

        internal static string ContentType_AvailableOnDesc
        {
            get { return ResourceManager.GetString("ContentType_AvailableOnDesc", resourceCulture); }
        }

        internal static string ContentTypeAspx_ColumnNameHeader
        {
            get { return ResourceManager.GetString("ContentTypeAspx_ColumnNameHeader", resourceCulture); }
        }

        internal static string ContentTypeAspx_DisAllowHeader
        {
            get { return ResourceManager.GetString("ContentTypeAspx_DisAllowHeader", resourceCulture); }
        }

        internal static string ContentTypeAspx_DispHeader
        {
            get { return ResourceManager.GetString("ContentTypeAspx_DispHeader", resourceCulture); }
        }

        internal static string ContentTypeAspx_EditHeader
        {
            get { return ResourceManager.GetString("ContentTypeAspx_EditHeader", resourceCulture); }
        }

        internal static string ContentTypeAspx_litPageDesc
        {
            get { return ResourceManager.GetString("ContentTypeAspx_litPageDesc", resourceCulture); }
        }

        internal static string ContentTypeAspx_litPageShortDesc
        {
            get { return ResourceManager.GetString("ContentTypeAspx_litPageShortDesc", resourceCulture); }
        }

        internal static string ContentTypeAspx_litPageTitle
        {
            get { return ResourceManager.GetString("ContentTypeAspx_litPageTitle", resourceCulture); }
        }

        internal static string ContentTypeAspx_SetAllHeader
        {
            get { return ResourceManager.GetString("ContentTypeAspx_SetAllHeader", resourceCulture); }
        }

        internal static string CreatedInfoField_Title
        {
            get { return ResourceManager.GetString("CreatedInfoField_Title", resourceCulture); }
        }

        internal static string Exception_ContentTypeIDNotExistMsg
        {
            get { return ResourceManager.GetString("Exception_ContentTypeIDNotExistMsg", resourceCulture); }
        }

        internal static string Exception_ListIDNotExistMsg
        {
            get { return ResourceManager.GetString("Exception_ListIDNotExistMsg", resourceCulture); }
        }

        internal static string Exception_ListIDNotGuidMsg
        {
            get { return ResourceManager.GetString("Exception_ListIDNotGuidMsg", resourceCulture); }
        }

        internal static string FMPeopleEditor_LinkAllShift
        {
            get { return ResourceManager.GetString("FMPeopleEditor_LinkAllShift", resourceCulture); }
        }

        internal static string FMPeopleEditor_LinkCopyPermissionsToolTip
        {
            get { return ResourceManager.GetString("FMPeopleEditor_LinkCopyPermissionsToolTip", resourceCulture); }
        }

        internal static string FMPeopleEditor_LinkSetAllToolTip
        {
            get { return ResourceManager.GetString("FMPeopleEditor_LinkSetAllToolTip", resourceCulture); }
        }

        internal static string ProductExpired_message
        {
            get { return ResourceManager.GetString("ProductExpired_message", resourceCulture); }
        }

        internal static string SCPFeature_Desc
        {
            get { return ResourceManager.GetString("SCPFeature_Desc", resourceCulture); }
        }

        internal static string SCPFeature_Title
        {
            get { return ResourceManager.GetString("SCPFeature_Title", resourceCulture); }
        }

        internal static string ViewSelector_NoPermissionsText
        {
            get { return ResourceManager.GetString("ViewSelector_NoPermissionsText", resourceCulture); }
        }
    }
}
