/*
 * Tells whether a feature is activated on a site collection; the context overloads pass the
 * context's site, and one of them uses the product's own feature id from GlobalConstants.
 */
using System;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;

namespace Sysabex.SharePointColumnProtector.Business
{
    public static class FeatureHelper
    {
        public static bool FeatureActivated(SPSite site, Guid featureId)
        {
            SPFeature feature = site.Features[featureId];
            // A feature counts only if the site holds it and its definition's status is Online.
            return feature != null && feature.Definition.Status == SPObjectStatus.Online;
        }

        public static bool FeatureActivated(SPContext context, Guid featureId)
        {
            return FeatureActivated(context.Site, featureId);
        }

        public static bool ScpFeatureActivated(SPContext context)
        {
            return FeatureActivated(context.Site, new Guid(GlobalConstants.ScpFeatureId));
        }
    }
}
