// Stand-in for the DotNetNuke portal (a host program, not rebuilt): its permission provider, with
// plain rules of its own: the current portal's administrator may do everything, others nothing.
using System.Collections.Generic;
using DotNetNuke.ComponentModel;
using DotNetNuke.Entities.Portals;
using DotNetNuke.Entities.Users;
using DotNetNuke.Services.FileSystem;

namespace DotNetNuke.Security.Permissions
{
    public class FolderPermissionInfo
    {
        public int PortalID { get; set; }
        public int FolderID { get; set; }
        public string FolderPath { get; set; }
    }

    public class FolderPermissionCollection : List<FolderPermissionInfo>
    {
    }

    public class PermissionProvider
    {
        public static PermissionProvider Instance()
        {
            return ComponentFactory.GetComponent<PermissionProvider>();
        }

        private static bool IsAdministrator()
        {
            UserInfo user = UserController.GetCurrentUserInfo();
            return user != null && user.UserID == PortalSettings.Current.AdministratorId;
        }

        public virtual bool CanViewFolder(FolderInfo folder) { return IsAdministrator(); }
        /// <summary>
        /// The collection and the key are ignored in this stub, whereas the portal checks the given
        /// permissions against the current user's roles.
        /// </summary>
        public virtual bool HasFolderPermission(FolderPermissionCollection objFolderPermissions, string PermissionKey) { return IsAdministrator(); }
        public virtual bool CanAddFolder(FolderInfo folder) { return IsAdministrator(); }
        public virtual bool CanAdminFolder(FolderInfo folder) { return IsAdministrator(); }
        public virtual bool CanManageFolder(FolderInfo folder) { return IsAdministrator(); }
        public virtual bool CanCopyFolder(FolderInfo folder) { return IsAdministrator(); }
        public virtual bool CanDeleteFolder(FolderInfo folder) { return IsAdministrator(); }
    }
}
