<%@ Application Language="C#" %>
<%@ Import Namespace="System.Collections.Specialized" %>
<%@ Import Namespace="System.IO" %>
<%@ Import Namespace="System.Text" %>
<%@ Import Namespace="Microsoft.SharePoint" %>
<%@ Import Namespace="Microsoft.SharePoint.Administration" %>
<%-- Stand-in SharePoint web application: builds the sample site at start and installs the features
     laid out under App_Data/FEATURES. --%>
<script runat="server">
    void Application_Start(object sender, EventArgs e)
    {
        SPWeb web = SPSite.Add().RootWeb;
        foreach (string login in new string[] { @"contoso\admin", @"contoso\member", @"contoso\visitor" })
        {
            web.SiteUsers.Add(login, string.Empty, login, string.Empty);
        }
        SPUser admin = web.SiteUsers[@"contoso\admin"];
        admin.IsSiteAdmin = true;
        web.SiteGroups.Add("Team Members", admin, web.SiteUsers[@"contoso\member"], string.Empty);
        web.SiteGroups.Add("Team Visitors", admin, web.SiteUsers[@"contoso\visitor"], string.Empty);
        SPFolder workflowStates = web.Folders.Add("WorkBoxWorkflows");

        SPList employees = AddList(web, "Employees", SPListTemplateType.GenericList, "Department", "Salary", "Notes");
        AddContentType(employees, "0x01", "Item", "Title");
        AddContentType(employees, "0x0100B1E3C5A2D4F6478E9A0B1C2D3E4F5A6B", "Employee", "Title", "Department", "Salary", "Notes");
        AddView(employees, "All Items", SPViewCollection.SPViewType.Html, "LinkTitle", "Department", "Salary", "Notes");
        AddView(employees, "Datasheet", SPViewCollection.SPViewType.Grid, "Title", "Department", "Salary", "Notes");
        AddItem(employees, "0x0100B1E3C5A2D4F6478E9A0B1C2D3E4F5A6B", "Title", "Alice Smith", "Department", "Sales", "Salary", "52000", "Notes", "Team lead");
        SPListItem bob = AddItem(employees, "0x0100B1E3C5A2D4F6478E9A0B1C2D3E4F5A6B", "Title", "Bob Jones", "Department", "Engineering", "Salary", "61000", "Notes", "Under review");
        AddWorkBoxState(workflowStates, bob,
            "<ListField Name=\"Salary\"><DispForm><Allow /><Disallow>contoso\\visitor</Disallow></DispForm><EditForm><Allow /><Disallow /></EditForm></ListField>" +
            "<ListField Name=\"Notes\"><DispForm><Allow /><Disallow /></DispForm><EditForm><Allow /><Disallow>Team Members</Disallow></EditForm></ListField>");
        AddItem(employees, "0x0100B1E3C5A2D4F6478E9A0B1C2D3E4F5A6B", "Title", "Carol White", "Department", "Finance", "Salary", "58000", "Notes", string.Empty);

        SPList documents = AddList(web, "Shared Documents", SPListTemplateType.DocumentLibrary);
        AddContentType(documents, "0x0101", "Document", "FileLeafRef", "Title");
        AddContentType(documents, "0x0120", "Folder", "FileLeafRef");
        AddView(documents, "All Documents", SPViewCollection.SPViewType.Html, "LinkFilename", "Title", "Modified");
        documents.RootFolder.Files.Add("Welcome.txt", Encoding.UTF8.GetBytes("Welcome to the team site."));
        AddItem(documents, "0x0101", "FileLeafRef", "Welcome.txt", "Title", "Welcome");
        documents.RootFolder.SubFolders.Add("Contracts");
        SPListItem contracts = AddItem(documents, "0x0120", "FileLeafRef", "Contracts", "Title", "Contracts");
        AddWorkBoxState(workflowStates, contracts,
            "<ListField Name=\"FileLeafRef\"><DispForm><Allow /><Disallow>contoso\\visitor</Disallow></DispForm><EditForm><Allow /><Disallow /></EditForm></ListField>");

        foreach (string manifest in Directory.GetFiles(Server.MapPath("~/App_Data/FEATURES"), "Feature.xml", SearchOption.AllDirectories))
        {
            SPFarm.Local.FeatureDefinitions.Add(manifest, Guid.Empty);
        }
    }

    /// <summary>
    /// A list with the given text fields, open to the site owner (full control), Team Members
    /// (contribute) and Team Visitors (read).
    /// </summary>
    static SPList AddList(SPWeb web, string title, SPListTemplateType template, params string[] fields)
    {
        SPList list = web.Lists[web.Lists.Add(title, string.Empty, template)];
        foreach (string field in fields)
        {
            list.Fields.Add(field, SPFieldType.Text, false);
        }
        list.RoleAssignments.Add(new SPRoleAssignment(web.SiteUsers[@"contoso\admin"], SPBasePermissions.FullMask));
        list.RoleAssignments.Add(new SPRoleAssignment(web.SiteGroups["Team Members"], SPBasePermissions.ViewListItems | SPBasePermissions.AddListItems | SPBasePermissions.EditListItems | SPBasePermissions.DeleteListItems));
        list.RoleAssignments.Add(new SPRoleAssignment(web.SiteGroups["Team Visitors"], SPBasePermissions.ViewListItems));
        return list;
    }

    static void AddContentType(SPList list, string id, string name, params string[] fields)
    {
        SPContentType contentType = list.ContentTypes.Add(new SPContentType(new SPContentTypeId(id), list.ContentTypes, name));
        foreach (string field in fields)
        {
            contentType.FieldLinks.Add(new SPFieldLink(list.Fields.GetFieldByInternalName(field)));
        }
    }

    static void AddView(SPList list, string name, SPViewCollection.SPViewType type, params string[] fields)
    {
        StringCollection viewFields = new StringCollection();
        viewFields.AddRange(fields);
        list.Views.Add(name, viewFields, string.Empty, 100, true, false, type, false);
    }

    static SPListItem AddItem(SPList list, string contentTypeId, params string[] values)
    {
        SPListItem item = list.Items.Add();
        item["ContentTypeId"] = contentTypeId;
        for (int i = 0; i < values.Length; i += 2)
        {
            item[values[i]] = values[i + 1];
        }
        item.Update();
        return item;
    }

    /// <summary>
    /// Runs a WorkBox workflow on the item, with a state file holding the list field rules.
    /// </summary>
    static void AddWorkBoxState(SPFolder workflowStates, SPListItem item, string listFields)
    {
        Guid instanceId = item.Workflows.Add(Guid.NewGuid()).InstanceId;
        string state = "<State><ListFields>" + listFields + "</ListFields></State>";
        workflowStates.Files.Add(instanceId.ToString(), Encoding.UTF8.GetBytes("WorkBox:" + HttpServerUtility.UrlTokenEncode(Encoding.UTF8.GetBytes(state))));
    }
</script>
