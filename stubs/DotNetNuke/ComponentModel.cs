// Stand-in for the DotNetNuke portal (a host program, not rebuilt): its component registry, with
// the components and provider settings that the portal would read from its configuration.
using System;
using System.Collections;
using System.Collections.Generic;

namespace DotNetNuke.ComponentModel
{
    public static class ComponentFactory
    {
        private static readonly Dictionary<Type, object> components = new Dictionary<Type, object>();
        private static readonly Dictionary<Type, IDictionary> settings = new Dictionary<Type, IDictionary>();

        public static void RegisterComponentInstance<TContract>(object instance)
        {
            components[typeof(TContract)] = instance;
        }

        public static TContract GetComponent<TContract>()
        {
            return (TContract)components[typeof(TContract)];
        }

        public static void RegisterComponentSettings<TComponent>(IDictionary componentSettings)
        {
            settings[typeof(TComponent)] = componentSettings;
        }

        /// <summary>
        /// A component without settings gets an empty set, as one whose configuration names none.
        /// </summary>
        public static IDictionary GetComponentSettings<TComponent>()
        {
            IDictionary componentSettings;
            return settings.TryGetValue(typeof(TComponent), out componentSettings) ? componentSettings : new Dictionary<string, string>();
        }
    }
}
