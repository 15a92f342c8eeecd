// Stand-in for the LitS3 storage client and the storage service it talks to, which can't be had
// here: a small working replacement with the members the plug-in calls. The service is the folder
// that the environment variable LITS3_FOLDER names: one folder per access key, one folder per
// bucket in it, one file per object. No network is used, and the secret key is not checked.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Web;

namespace LitS3
{
    public class S3Service
    {
        public string AccessKeyID { get; set; }
        public string SecretAccessKey { get; set; }
        public bool UseSsl { get; set; }

        private static string StorageFolder
        {
            get { return Environment.GetEnvironmentVariable("LITS3_FOLDER") ?? throw new InvalidOperationException("Set LITS3_FOLDER to the storage folder."); }
        }

        private string AccountFolder
        {
            get { return Path.Combine(StorageFolder, AccessKeyID); }
        }

        public IEnumerable<Bucket> GetAllBuckets()
        {
            if (!Directory.Exists(AccountFolder))
                return Enumerable.Empty<Bucket>();
            return new DirectoryInfo(AccountFolder).GetDirectories()
                .OrderBy(folder => folder.Name, StringComparer.Ordinal)
                .Select(folder => new Bucket { Name = folder.Name, CreationDate = folder.CreationTimeUtc })
                .ToList();
        }

        /// <summary>
        /// The objects of the bucket whose keys start with the prefix (none or empty: all).
        /// </summary>
        public IEnumerable<ListEntry> ListObjects(string bucketName, string prefix)
        {
            return new DirectoryInfo(BucketFolder(bucketName)).GetFiles()
                .Where(file => string.IsNullOrEmpty(prefix) || file.Name.StartsWith(prefix, StringComparison.Ordinal))
                .OrderBy(file => file.Name, StringComparer.Ordinal)
                .Select(file => new ObjectEntry { Key = file.Name, Name = file.Name.Substring((prefix ?? string.Empty).Length), ETag = ETag(file), Size = file.Length })
                .ToList();
        }

        public Stream GetObjectStream(string bucketName, string key, out long contentLength, out string contentType)
        {
            var file = new System.IO.FileInfo(Path.Combine(BucketFolder(bucketName), key));
            contentLength = file.Length;
            contentType = MimeMapping.GetMimeMapping(file.Name);
            return file.OpenRead();
        }

        /// <summary>
        /// Accessible when the bucket is this key's, NotAccessible when it is another key's.
        /// </summary>
        public BucketAccess QueryBucket(string bucketName)
        {
            if (Directory.Exists(Path.Combine(AccountFolder, bucketName)))
                return BucketAccess.Accessible;
            return Directory.GetDirectories(StorageFolder).Any(account => Directory.Exists(Path.Combine(account, bucketName))) ?
                BucketAccess.NotAccessible :
                BucketAccess.NoSuchBucket;
        }

        private string BucketFolder(string bucketName)
        {
            string folder = Path.Combine(AccountFolder, bucketName);
            if (!Directory.Exists(folder))
                throw new InvalidOperationException(string.Format("Bucket \"{0}\" is not accessible with this key.", bucketName));
            return folder;
        }

        /// <summary>
        /// The quoted MD5 of the object's bytes.
        /// </summary>
        private static string ETag(System.IO.FileInfo file)
        {
            using (var md5 = MD5.Create())
            using (var stream = file.OpenRead())
                return "\"" + BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", string.Empty).ToLowerInvariant() + "\"";
        }
    }

    public class Bucket
    {
        public string Name { get; set; }
        public DateTime CreationDate { get; set; }
    }

    public abstract class ListEntry
    {
        public string Name { get; set; }
    }

    public class ObjectEntry : ListEntry
    {
        public string Key { get; set; }
        public string ETag { get; set; }
        public long Size { get; set; }
    }

    public enum BucketAccess
    {
        Accessible,
        NotAccessible,
        NoSuchBucket,
    }
}
