/*
 * Synthetic folder permission for an S3 path, whose folder id is derived from the bucket name that
 * path maps to.
 */
using DotNetNuke.Security.Permissions;

namespace IxraNo.Providers.AmazonS3
{
    internal class S3Permission : FolderPermissionInfo
    {
        public S3Permission(int portalId, string folderPath)
        {
            PortalID = portalId;
            FolderID = S3Folder.MakeId(S3Folder.MakeBucketName(folderPath));
            FolderPath = folderPath;
        }
    }
}
