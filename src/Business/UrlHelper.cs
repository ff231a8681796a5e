using System;
using System.Collections.Generic;
using System.Text;
using System.Web;
using Sysabex.SharePointColumnProtector.Resources;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;

namespace Sysabex.SharePointColumnProtector.Business
{
    public static class UrlHelper
    {
        /// <summary>
        /// Creates a new query url
        /// </summary>
        /// <param name="url"></param>
        /// <param name="queryParameters"></param>
        /// <returns></returns>
        public static string CreateQueryUrl(string url, params KeyValuePair<string, string>[] queryParameters)
        {
            // Keys and values are appended as given, without URL encoding; callers must pass
            // encoded values.
            StringBuilder urlBuilder = new StringBuilder(url);
            // A null parameter array returns the URL unchanged, as does an empty one, since no "?"
            // is added.
            if (queryParameters == null)
            {
                return url;
            }
            int numberOfItemsInQuery = queryParameters.Length;
            if (numberOfItemsInQuery > 0)
            {
                // Assumes the URL has no query yet; a URL that already holds "?" would get a
                // second one.
                urlBuilder.Append("?");
            }
            int counter = 0;
            foreach (KeyValuePair<string, string> item in queryParameters)
            {
                urlBuilder.Append(item.Key);
                urlBuilder.Append("=");
                urlBuilder.Append(item.Value);
                counter++;
                // Separator only between pairs, so two pairs give "url?a=1&b=2" with no trailing
                // "&".
                if (counter < numberOfItemsInQuery)
                {
                    urlBuilder.Append("&");
                }
            }
            return urlBuilder.ToString();
        }

        /// <summary>
        /// Retrieve the absolute URL of the current webpage
        /// </summary>
        /// <param name="web"></param>
        /// <param name="encoded"></param>
        /// <returns></returns>
        public static string GetAbsoluteUrl(SPWeb web, bool encoded)
        {
            string absoluteUrl = web.Url;
            if (!encoded)
            {
                return absoluteUrl;
            }
            // Encodes the whole URL, including scheme and slashes, for use as a value inside
            // another query string.
            return SPEncode.UrlEncode(absoluteUrl);
        }

        /// <summary>
        /// Retrieve the absolute URL of the page location. (page URL = web url + request path + query)
        /// </summary>
        /// <param name="web"></param>
        /// <param name="context"></param>
        /// <param name="encoded"></param>
        /// <returns></returns>
        public static string GetAbsoluteUrl(SPWeb web, HttpContext context, bool encoded)
        {
            // Joins the scheme and host of the web URL with the request path and query, which
            // already holds a sub-site's path.
            string absoluteUrl = new Uri(web.Url).GetLeftPart(UriPartial.Authority) + context.Request.Url.PathAndQuery;
            if (!encoded)
            {
                return absoluteUrl;
            }
            return SPEncode.UrlEncode(absoluteUrl);
        }

        public static string GetAbsoluteUrl(HttpContext context, bool encoded)
        {
            string absoluteUrl = context.Request.Url.AbsoluteUri;
            if (!encoded)
            {
                return absoluteUrl;
            }
            return SPEncode.UrlEncode(absoluteUrl);
        }

        /// <summary>
        /// Get a query value from the request
        /// </summary>
        /// <param name="request"></param>
        /// <param name="key"></param>
        /// <param name="errorMessage"></param>
        /// <returns></returns>
        public static string GetQueryValue(HttpRequest request, string key, string errorMessage)
        {
            // A present but empty value returns an empty string; only an absent key throws.
            string queryValue = request.QueryString[key];
            if (queryValue == null)
            {
                throw new SPException(errorMessage);
            }
            return queryValue;
        }

        /// <summary>
        /// Retrieve list ID from the received request query string. If the ID is not found or not a Guid, this method will throw an SPException
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        /// <exception cref="SPException">If the message is not found or not a Guid</exception>
        public static Guid GetListID(HttpRequest request)
        {
            Guid listID;
            string listIDString = GetQueryValue(request, GlobalConstants.QueryListKey, Sysabex_SharePointColumnProtector.Exception_ListIDNotExistMsg);

            try
            {
                // Guid accepts several textual formats, with or without braces and hyphens.
                listID = new Guid(listIDString);
            }
            catch (FormatException)
            {
                // Only FormatException is translated; other exceptions from the Guid constructor
                // propagate.
                throw new SPException(Sysabex_SharePointColumnProtector.Exception_ListIDNotGuidMsg);
            }
            return listID;
        }

        /// <summary>
        /// Retrieve content type ID from the received request query string. If the ID is not found, this method will throw an SPException
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        /// <exception cref="SPException">If the message is not found</exception>
        public static string GetContentTypeID(HttpRequest request)
        {
            return GetQueryValue(request, GlobalConstants.ContentTypeIdKey, Sysabex_SharePointColumnProtector.Exception_ContentTypeIDNotExistMsg);
        }

        /// <summary>
        /// Retrieve the server relative URL of the current website. The URL always ends with a slash.
        /// </summary>
        /// <param name="web"></param>
        /// <returns></returns>
        public static string GetServerRelativeUrl(SPWeb web)
        {
            string serverRelativeUrl =  web.ServerRelativeUrl;
            // The site root already ends in "/", so the slash is added only for sub-sites, e.g.
            // "/sites/a" becomes "/sites/a/".
            if (serverRelativeUrl != "/") serverRelativeUrl += "/";
            return serverRelativeUrl;
        }
    }
}
