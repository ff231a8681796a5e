// Stand-in for SharePoint's site and web: a farm of in-memory sites. Every SPSite handle opened
// on an id reaches the same SPWeb, so what elevated code saves, the request reads.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Web;

namespace Microsoft.SharePoint
{
    public class SPSite : IDisposable
    {
        static readonly List<SPWeb> farm = new List<SPWeb>();
        readonly SPWeb rootWeb;

        public SPSite(Guid id)
        {
            lock (farm)
            {
                rootWeb = farm.Find(delegate(SPWeb web) { return web.SiteId == id; });
            }
            if (rootWeb == null)
                throw new FileNotFoundException("No site with id " + id);
        }

        /// <summary>
        /// Stand-in: adds a new, empty site to the farm.
        /// </summary>
        public static SPSite Add()
        {
            SPWeb web = new SPWeb(Guid.NewGuid());
            lock (farm)
            {
                farm.Add(web);
            }
            return web.Site;
        }

        /// <summary>
        /// Stand-in: the site that the web application serves, the first one added.
        /// </summary>
        internal static SPWeb FirstWeb
        {
            get { lock (farm) { return farm.Count == 0 ? null : farm[0]; } }
        }

        public Guid ID { get { return rootWeb.SiteId; } }
        public SPWeb RootWeb { get { return rootWeb; } }
        public bool AllowUnsafeUpdates { get; set; }
        public SPFeatureCollection Features { get { return rootWeb.Features; } }

        public SPWebCollection AllWebs { get { return new SPWebCollection(this); } }

        public SPWeb OpenWeb(Guid id)
        {
            if (id != rootWeb.ID)
                throw new FileNotFoundException("No web with id " + id);
            return rootWeb;
        }

        /// <summary>
        /// Does nothing in this stub, whereas SharePoint's SPSite.Dispose frees the site's
        /// unmanaged resources; here every handle only points at the shared in-memory web.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public class SPWebCollection
    {
        readonly SPSite site;

        internal SPWebCollection(SPSite site)
        {
            this.site = site;
        }

        public SPWeb this[Guid id] { get { return site.OpenWeb(id); } }
    }

    public class SPWeb : IDisposable
    {
        internal readonly Guid SiteId;
        internal readonly SPFeatureCollection Features;
        readonly SPUser systemUser;

        internal SPWeb(Guid siteId)
        {
            SiteId = siteId;
            ID = Guid.NewGuid();
            Features = new SPFeatureCollection();
            Lists = new SPListCollection(this);
            RootFolder = new SPFolder(this, null, string.Empty);
            Properties = new SPPropertyBag();
            SiteUsers = new SPUserCollection(this);
            SiteGroups = new SPGroupCollection(this);
            systemUser = new SPUser(this, @"SHAREPOINT\system");
        }

        public Guid ID { get; private set; }
        public SPSite Site { get { return new SPSite(SiteId); } }
        public SPListCollection Lists { get; private set; }
        public SPFolder RootFolder { get; private set; }
        public SPFolderCollection Folders { get { return RootFolder.SubFolders; } }
        public SPPropertyBag Properties { get; private set; }
        public SPUserCollection SiteUsers { get; private set; }
        public SPGroupCollection SiteGroups { get; private set; }
        public SPGroupCollection Groups { get { return SiteGroups; } }
        public bool AllowUnsafeUpdates { get; set; }
        /// <summary>
        /// Always "/" in this stub, whereas SharePoint gives the web's own server-relative path,
        /// which is "/" only for the root web of a root site.
        /// </summary>
        public string ServerRelativeUrl { get { return "/"; } }

        /// <summary>
        /// The absolute URL of the site, taken from the current request.
        /// </summary>
        public string Url
        {
            get
            {
                HttpContext context = HttpContext.Current;
                return context == null ? "http://localhost" : context.Request.Url.GetLeftPart(UriPartial.Authority);
            }
        }

        /// <summary>
        /// The signed-in user; the system account under elevation or outside a request.
        /// </summary>
        public SPUser CurrentUser
        {
            get
            {
                HttpContext context = HttpContext.Current;
                if (SPSecurity.Elevated || context == null || context.User == null)
                    return systemUser;
                return SiteUsers[context.User.Identity.Name];
            }
        }

        /// <summary>
        /// Never null; Exists is false when no file stands at the web-relative url.
        /// </summary>
        public SPFile GetFile(string url)
        {
            string[] parts = url.Trim('/').Split('/');
            SPFolder folder = RootFolder;
            for (int i = 0; i < parts.Length - 1 && folder != null; i++)
            {
                folder = folder.SubFolders.Find(parts[i]);
            }
            SPFile file = folder == null ? null : folder.Files.Find(parts[parts.Length - 1]);
            return file ?? new SPFile(null, parts[parts.Length - 1]);
        }

        public SPFolder GetFolder(Guid uniqueId)
        {
            return RootFolder.Find(uniqueId);
        }

        public void Dispose()
        {
        }
    }

    public class SPPropertyBag : StringDictionary
    {
        /// <summary>
        /// Does nothing in this stub, whereas SharePoint writes the bag to the content database;
        /// here the values set on the bag are all there is.
        /// </summary>
        public void Update()
        {
        }
    }

    public class SPException : Exception
    {
        public SPException(string message)
            : base(message)
        {
        }
    }
}
