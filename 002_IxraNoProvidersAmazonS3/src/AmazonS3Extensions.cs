/*
 * Bridges portal users and settings to LitS3 by reading the S3 access key and secret from profile
 * properties, whose names come from the authorization provider's settings. It builds an S3Service
 * from those values and maps LitS3 buckets and object entries to the S3Folder and S3File records
 * the portal uses. Bucket lookups by folder id or path list every bucket on each call and compare
 * against the id or path made from each bucket name. Object content is read fully into memory.
 */
using System.IO;
using System.Linq;
using IxraNo.Providers.AmazonS3.Permissions;
using DotNetNuke.Entities.Portals;
using DotNetNuke.Entities.Users;
using DotNetNuke.Services.FileSystem;
using LitS3;

namespace IxraNo.Providers.AmazonS3
{
    internal static class AmazonS3Extensions
    {
        /// <summary>
        /// Keys looked up in the authorization provider's settings; when a key is absent, the
        /// matching default below is used as the profile property name.
        /// </summary>
        private const string s3KeyProperty = "keyProfileProperty";
        private const string s3SecretProperty = "secretProfileProperty";
        private const string defaultS3KeyProperty = "S3Key";
        private const string defaultS3SecretProperty = "S3Secret";

        /// <summary>
        /// Read from the settings on every access and not cached here; e.g. with no
        /// keyProfileProperty setting this yields "S3Key".
        /// </summary>
        public static string S3KeyProfilePropertyName { get { return GetProviderProperty(s3KeyProperty) ?? defaultS3KeyProperty; } }
        public static string S3SecretProfilePropertyName { get { return GetProviderProperty(s3SecretProperty) ?? defaultS3SecretProperty; } }

        private static string GetProviderProperty(string propertyName)
        {
            // Returns null when the setting is missing so the properties above can fall back with
            // ??; the cast requires the registered permission provider instance to be an
            // AmazonS3AuthorizationProvider.
            return ((AmazonS3AuthorizationProvider)AmazonS3AuthorizationProvider.Instance()).Settings.TryGetValue(propertyName, out string value) ? value : null;
        }

        /// <summary>
        /// True only when both the key and the secret profile values are non-empty; one without the
        /// other counts as no S3 access.
        /// </summary>
        public static bool HasS3Service(this UserInfo user)
        {
            return !string.IsNullOrEmpty(user.Profile.GetPropertyValue(S3KeyProfilePropertyName)) &&
                   !string.IsNullOrEmpty(user.Profile.GetPropertyValue(S3SecretProfilePropertyName));
        }

        /// <summary>
        /// Portal-level S3 access is that of the portal's administrator account, looked up by
        /// PortalId and AdministratorId.
        /// </summary>
        public static bool HasS3Service(this PortalSettings portalSettings)
        {
            return UserController.GetUserById(portalSettings.PortalId, portalSettings.AdministratorId).HasS3Service();
        }

        /// <summary>
        /// Builds the service from the administrator's credentials without checking HasS3Service
        /// first.
        /// </summary>
        public static S3Service S3Service(this PortalSettings portalSettings)
        {
            return UserController.GetUserById(portalSettings.PortalId, portalSettings.AdministratorId).S3Service();
        }

        public static S3Service S3Service(this UserInfo user)
        {
            // Each call makes a new service object with SSL on; nothing is kept between calls.
            return new S3Service
                {
                    AccessKeyID = user.Profile.GetPropertyValue(S3KeyProfilePropertyName),
                    SecretAccessKey = user.Profile.GetPropertyValue(S3SecretProfilePropertyName),
                    UseSsl = true,
                };
        }

        /// <summary>
        /// The id is derived from the ETag alone, not from the bucket or the key.
        /// </summary>
        public static int FileId(this ObjectEntry objectEntry)
        {
            return S3File.MakeId(objectEntry.ETag);
        }

        /// <summary>
        /// Takes folder id and path from an existing S3Folder; the overload below computes both
        /// from the bucket name instead.
        /// </summary>
        public static S3File ToS3File(this ObjectEntry objectEntry, int portalId, S3Folder folder)
        {
            return new S3File
                {
                    FileID = FileId(objectEntry),
                    PortalID = portalId,
                    FileName = objectEntry.Name,
                    FolderID = folder.FolderID,
                    Folder = folder.FolderPath,
                    Size = objectEntry.Size,
                };
        }

        public static S3File ToS3File(this ObjectEntry objectEntry, int portalId, string bucketName)
        {
            return new S3File
                {
                    FileID = FileId(objectEntry),
                    PortalID = portalId,
                    FileName = objectEntry.Name,
                    FolderID = S3Folder.MakeId(bucketName),
                    Folder = S3Folder.MakePath(bucketName),
                    Size = objectEntry.Size,
                };
        }

        public static S3Folder ToS3Folder(this Bucket bucket, int portalId)
        {
            return new S3Folder(portalId, bucket.Name);
        }

        /// <summary>
        /// Lists all buckets on each call and returns the first whose name maps to the given folder
        /// id, or null when none does.
        /// </summary>
        public static Bucket GetBucketById(this S3Service service, int id)
        {
            return service.GetAllBuckets().FirstOrDefault(bucket => id == S3Folder.MakeId(bucket.Name));
        }

        /// <summary>
        /// Same scan as GetBucketById, matching on the folder path made from each bucket name.
        /// </summary>
        public static Bucket GetBucketByPath(this S3Service service, string path)
        {
            return service.GetAllBuckets().FirstOrDefault(bucket => path == S3Folder.MakePath(bucket.Name));
        }

        /// <summary>
        /// Maps a folder path back to a bucket name, as used for QueryBucket and for permission
        /// folder ids.
        /// </summary>
        public static string ToBucketName(this FolderInfo folder)
        {
            return S3Folder.MakeBucketName(folder.FolderPath);
        }

        public static byte[] GetObjectBytes(this S3Service service, string bucketName, string key)
        {
            long length;
            string mimeType;
            using (Stream objectStream = service.GetObjectStream(bucketName, key, out length, out mimeType))
            {
                // The array is sized by the length the service reports for the object.
                var bytes = new byte[length];
                int offset = 0, read;
                // Read may return fewer bytes than asked, so this loops until the array is full or
                // a read returns 0; if the stream ends early the rest stays zero. E.g. length 10
                // with reads of 6 then 4 gives offsets 6 then 10 and stops.
                while (offset < length && (read = objectStream.Read(bytes, offset, (int)length - offset)) > 0)
                    offset += read;
                return bytes;
            }
        }
    }
}
