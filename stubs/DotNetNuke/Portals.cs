// Stand-in for the DotNetNuke portal (a host program, not rebuilt): its portals and the settings
// of the portal that the current request is for.
using System.Collections;

namespace DotNetNuke.Entities.Portals
{
    public class PortalInfo
    {
        public int PortalID { get; set; }
    }

    public class PortalSettings
    {
        public int PortalId { get; set; }
        public int AdministratorId { get; set; }

        public static PortalSettings Current { get; set; }
    }

    public class PortalController
    {
        private static readonly ArrayList portals = new ArrayList();

        public static void AddPortal(PortalInfo portal)
        {
            portals.Add(portal);
        }

        public ArrayList GetPortals()
        {
            return new ArrayList(portals);
        }

        public static PortalSettings GetCurrentPortalSettings()
        {
            return PortalSettings.Current;
        }
    }
}
