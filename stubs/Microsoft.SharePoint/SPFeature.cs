// Stand-in for SharePoint's features: the farm installs a feature from its Feature.xml, a site
// activates and deactivates it, and each step runs the receiver that Feature.xml names.
using System;
using System.Collections.Generic;
using System.Xml;
using Microsoft.SharePoint.Administration;

namespace Microsoft.SharePoint
{
    public abstract class SPFeatureReceiver
    {
        public abstract void FeatureActivated(SPFeatureReceiverProperties properties);
        public abstract void FeatureDeactivating(SPFeatureReceiverProperties properties);
        public abstract void FeatureInstalled(SPFeatureReceiverProperties properties);
        public abstract void FeatureUninstalling(SPFeatureReceiverProperties properties);
    }

    /// <summary>
    /// Empty here, so each receiver call below gets properties that carry nothing, unlike
    /// SharePoint, whose properties give the receiver its Feature and Definition.
    /// </summary>
    public class SPFeatureReceiverProperties
    {
    }

    public class SPFeatureDefinition
    {
        readonly string receiverType;

        internal SPFeatureDefinition(XmlElement feature)
        {
            Id = new Guid(feature.GetAttribute("Id"));
            DisplayName = feature.GetAttribute("Title");
            if (feature.GetAttribute("ReceiverClass") != string.Empty)
                receiverType = feature.GetAttribute("ReceiverClass") + ", " + feature.GetAttribute("ReceiverAssembly");
        }

        public Guid Id { get; private set; }
        public string DisplayName { get; private set; }

        public SPObjectStatus Status
        {
            // Always Online in this stub, whereas SharePoint reports the definition's stored
            // status.
            get { return SPObjectStatus.Online; }
        }

        internal void RunReceiver(Action<SPFeatureReceiver> step)
        {
            if (receiverType != null)
                step((SPFeatureReceiver)Activator.CreateInstance(Type.GetType(receiverType, true)));
        }
    }

    public class SPFeature
    {
        internal SPFeature(SPFeatureDefinition definition)
        {
            Definition = definition;
        }

        public SPFeatureDefinition Definition { get; private set; }
    }

    public class SPFeatureCollection
    {
        readonly Dictionary<Guid, SPFeature> active = new Dictionary<Guid, SPFeature>();

        internal SPFeatureCollection()
        {
        }

        /// <summary>
        /// Null until the feature is activated.
        /// </summary>
        public SPFeature this[Guid featureId]
        {
            get
            {
                SPFeature feature;
                lock (active)
                {
                    return active.TryGetValue(featureId, out feature) ? feature : null;
                }
            }
        }

        public SPFeature Add(Guid featureId)
        {
            SPFeature feature = this[featureId];
            // An already active feature is handed back here, unlike SharePoint, which throws when
            // a feature is activated twice without force.
            if (feature != null)
                return feature;
            feature = new SPFeature(SPFarm.Local.FeatureDefinitions[featureId]);
            lock (active)
            {
                active[featureId] = feature;
            }
            feature.Definition.RunReceiver(delegate(SPFeatureReceiver r) { r.FeatureActivated(new SPFeatureReceiverProperties()); });
            return feature;
        }

        public void Remove(Guid featureId)
        {
            SPFeature feature = this[featureId];
            if (feature == null)
                return;
            feature.Definition.RunReceiver(delegate(SPFeatureReceiver r) { r.FeatureDeactivating(new SPFeatureReceiverProperties()); });
            lock (active)
            {
                active.Remove(featureId);
            }
        }
    }
}

namespace Microsoft.SharePoint.Administration
{
    public enum SPObjectStatus { Online }

    public class SPFarm
    {
        static readonly SPFarm local = new SPFarm();

        SPFarm()
        {
            FeatureDefinitions = new SPFeatureDefinitionCollection();
        }

        public static SPFarm Local
        {
            get { return local; }
        }

        public SPFeatureDefinitionCollection FeatureDefinitions { get; private set; }
    }

    public class SPFeatureDefinitionCollection : SPBaseCollection<SPFeatureDefinition>
    {
        public SPFeatureDefinition this[Guid featureId]
        {
            get { return Get(delegate(SPFeatureDefinition d) { return d.Id == featureId; }, featureId); }
        }

        /// <summary>
        /// Installs the feature that the Feature.xml at the path defines, and runs its receiver's
        /// FeatureInstalled.
        /// </summary>
        public SPFeatureDefinition Add(string pathToFeatureManifest, Guid solutionId)
        {
            XmlDocument manifest = new XmlDocument();
            manifest.Load(pathToFeatureManifest);
            SPFeatureDefinition definition = new SPFeatureDefinition(manifest.DocumentElement);
            Add(definition);
            definition.RunReceiver(delegate(SPFeatureReceiver r) { r.FeatureInstalled(new SPFeatureReceiverProperties()); });
            return definition;
        }
    }
}
