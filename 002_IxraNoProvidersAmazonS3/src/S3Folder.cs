using System;
using System.Security.Cryptography;
using System.Text;
using DotNetNuke.Services.FileSystem;

namespace IxraNo.Providers.AmazonS3
{
    /// <summary>
    /// The storage root, under the reserved location "Amazon.S3", and one folder per bucket in it.
    /// Their ids are negative, so they never meet the ids SQL hands out, and are made from the
    /// bucket name, so they are the same in every run.
    /// </summary>
    public class S3Folder : FolderInfo
    {
        private const int RootId = -1;
        private const string RootPath = "Amazon.S3/";

        private S3Folder()
        {
        }

        public S3Folder(int portalId, string bucketName)
            : this(portalId, bucketName, DateTime.MinValue)
        {
        }

        public S3Folder(int portalId, string bucketName, DateTime creationDate)
        {
            PortalID = portalId;
            FolderID = MakeId(bucketName);
            FolderPath = MakePath(bucketName);
            LastUpdated = creationDate;
        }

        public static S3Folder GetRootFolder(int portalId)
        {
            return new S3Folder { PortalID = portalId, FolderID = RootId, FolderPath = RootPath };
        }

        /// <summary>
        /// A stable id below RootId, from the MD5 of the name.
        /// </summary>
        public static int MakeId(string name)
        {
            using (var md5 = MD5.Create())
                return int.MinValue + (BitConverter.ToInt32(md5.ComputeHash(Encoding.UTF8.GetBytes(name)), 0) & 0x3FFFFFFF);
        }

        public static string MakePath(string bucketName)
        {
            return RootPath + bucketName + "/";
        }

        public static string MakeBucketName(string folderPath)
        {
            return folderPath.Substring(RootPath.Length).TrimEnd('/');
        }

        public static bool IsS3Root(int folderId)
        {
            return folderId == RootId;
        }

        public static bool IsS3Folder(int folderId)
        {
            return folderId < RootId;
        }

        public static bool IsS3FolderOrRoot(int folderId)
        {
            return folderId <= RootId;
        }

        /// <summary>
        /// True for any path under the storage root, which itself is not a bucket folder.
        /// </summary>
        public static bool IsS3Folder(string folderPath)
        {
            return folderPath != null && folderPath.Length > RootPath.Length && folderPath.StartsWith(RootPath, StringComparison.OrdinalIgnoreCase);
        }
    }
}
