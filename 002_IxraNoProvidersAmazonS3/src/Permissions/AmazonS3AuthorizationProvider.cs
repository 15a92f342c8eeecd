/*
 * Permission provider that answers folder checks for the S3 root and bucket folders itself and
 * passes every other folder to the base provider. Viewing is allowed for the root and for buckets
 * the caller's credentials can reach; adding, administering, managing, copying and deleting are
 * refused for all S3 folders.
 */
using System.Collections.Generic;
using System.Linq;
using DotNetNuke.ComponentModel;
using DotNetNuke.Entities.Portals;
using DotNetNuke.Security.Permissions;
using DotNetNuke.Entities.Users;
using DotNetNuke.Services.FileSystem;
using LitS3;

namespace IxraNo.Providers.AmazonS3.Permissions
{
    public class AmazonS3AuthorizationProvider : PermissionProvider
    {
        /// <summary>
        /// Read by AmazonS3Extensions to find the profile property names for the key and secret.
        /// </summary>
        public Dictionary<string, string> Settings
        {
            get { return ComponentFactory.GetComponentSettings<AmazonS3AuthorizationProvider>() as Dictionary<string, string>; }
        }

        public override bool CanViewFolder(FolderInfo folder)
        {
            var user = UserController.GetCurrentUserInfo();
            if (!S3Folder.IsS3FolderOrRoot(folder.FolderID))
                return base.CanViewFolder(folder);
            // The root is visible to everyone; bucket folders are checked live against S3.
            if (S3Folder.IsS3Root(folder.FolderID))
                return true;

            // Prefers the current user's own credentials when both are set, else the portal
            // administrator's.
            var service = user.HasS3Service() ? user.S3Service() : PortalController.GetCurrentPortalSettings().S3Service();
            return service.QueryBucket(folder.ToBucketName()) == BucketAccess.Accessible;
        }

        public override bool HasFolderPermission(FolderPermissionCollection objFolderPermissions, string PermissionKey)
        {
            // Only READ is redirected, and only when some entry in the collection is an S3 folder
            // or the root; the check then uses the first entry's portal, folder id and path.
            return PermissionKey == "READ" &&
                   objFolderPermissions.Cast<FolderPermissionInfo>().Any(permission => S3Folder.IsS3FolderOrRoot(permission.FolderID)) ?
                   CanViewFolder(new FolderInfo { PortalID = objFolderPermissions[0].PortalID, FolderID = objFolderPermissions[0].FolderID, FolderPath = objFolderPermissions[0].FolderPath }) :
                   base.HasFolderPermission(objFolderPermissions, PermissionKey);
        }

        public override bool CanAddFolder(FolderInfo folder)
        {
            return S3Folder.IsS3FolderOrRoot(folder.FolderID) ? false : base.CanAddFolder(folder);
        }

        public override bool CanAdminFolder(FolderInfo folder)
        {
            return S3Folder.IsS3FolderOrRoot(folder.FolderID) ? false : base.CanAdminFolder(folder);
        }

        public override bool CanManageFolder(FolderInfo folder)
        {
            return S3Folder.IsS3FolderOrRoot(folder.FolderID) ? false : base.CanManageFolder(folder);
        }

        public override bool CanCopyFolder(FolderInfo folder)
        {
            return S3Folder.IsS3FolderOrRoot(folder.FolderID) ? false : base.CanCopyFolder(folder);
        }

        public override bool CanDeleteFolder(FolderInfo folder)
        {
            return S3Folder.IsS3FolderOrRoot(folder.FolderID) ? false : base.CanDeleteFolder(folder);
        }
    }
}
