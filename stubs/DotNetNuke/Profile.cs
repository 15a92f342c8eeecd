// Stand-in for the DotNetNuke portal (a host program, not rebuilt): the profile property
// definitions of each portal.
using System.Collections.Generic;
using System.Linq;
using DotNetNuke.Entities.Users;

namespace DotNetNuke.Entities.Profile
{
    public class ProfilePropertyDefinition
    {
        public ProfilePropertyDefinition(int portalId)
        {
            PortalId = portalId;
        }

        public int PortalId { get; private set; }
        public int DataType { get; set; }
        public int Length { get; set; }
        public string DefaultValue { get; set; }
        public string PropertyCategory { get; set; }
        public string PropertyName { get; set; }
        public UserVisibilityMode Visibility { get; set; }
        public bool Visible { get; set; }
    }

    public class ProfileController
    {
        private static readonly List<ProfilePropertyDefinition> definitions = new List<ProfilePropertyDefinition>();

        /// <summary>
        /// This stub only keeps the definition in memory and returns nothing, whereas the portal
        /// saves it to its database and returns the new id.
        /// </summary>
        public static void AddPropertyDefinition(ProfilePropertyDefinition definition)
        {
            definitions.Add(definition);
        }

        public static ProfilePropertyDefinition GetPropertyDefinitionByName(int portalId, string name)
        {
            return definitions.FirstOrDefault(definition => definition.PortalId == portalId && definition.PropertyName == name);
        }

        public static IEnumerable<ProfilePropertyDefinition> GetPropertyDefinitionsByPortal(int portalId)
        {
            return definitions.Where(definition => definition.PortalId == portalId).ToList();
        }
    }
}
