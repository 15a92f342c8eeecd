/*
 * Data provider that splices S3 buckets and objects into the portal's file and folder data. Each
 * call checks whether the file id, folder id or folder path belongs to S3; if so, results come
 * from the portal administrator's S3 account as readers over S3Folder or S3File objects, otherwise
 * the SQL base class handles it. Writes aimed at S3 ids or paths throw. File content is loaded
 * into memory, or a request carrying a fileticket query value is redirected to the object's S3
 * address. Profile reads first create the key and secret profile properties in every portal when
 * missing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Web;
using IxraNo.Providers.AmazonS3.Permissions;
using DotNetNuke.Common.Lists;
using DotNetNuke.ComponentModel;
using DotNetNuke.Data;
using DotNetNuke.Entities.Portals;
using DotNetNuke.Entities.Profile;
using DotNetNuke.Entities.Users;
using LitS3;

namespace IxraNo.Providers.AmazonS3.Data
{
    public class AmazonS3DataProvider : SqlDataProvider
    {
        /// <summary>
        /// Static and read under ensureLock, so the profile check runs once per application domain.
        /// </summary>
        private static bool isEnsured;
        /// <summary>
        /// Guards isEnsured so concurrent first profile reads run the portal loop once.
        /// </summary>
        private static readonly object ensureLock = new object();

        /// <summary>
        /// Provider settings as registered with ComponentFactory; null if they are not a string
        /// dictionary.
        /// </summary>
        public override System.Collections.Generic.Dictionary<string, string> Settings
        {
            get { return ComponentFactory.GetComponentSettings<AmazonS3DataProvider>() as System.Collections.Generic.Dictionary<string, string>; }
        }

        public override IDataReader GetFile(string FileName, int PortalId, int FolderID)
        {
            // An S3 folder id is resolved to a bucket by listing all buckets, then the file name
            // is matched against that bucket's objects.
            return S3Folder.IsS3Folder(FolderID) ?
                GetFile(FileName, PortalId, PortalSettings.Current.S3Service().GetBucketById(FolderID)) :
                base.GetFile(FileName, PortalId, FolderID);
        }

        public override IDataReader GetFileById(int FileId, int PortalId)
        {
            // Searches the objects of every bucket for one whose ETag-derived id matches; an empty
            // reader when none does.
            return S3File.IsS3File(FileId) ?
                GetFileById(FileId, PortalId, PortalSettings.Current.S3Service().GetAllBuckets()) :
                base.GetFileById(FileId, PortalId);
        }

        public override IDataReader GetFileContent(int FileId, int PortalId)
        {
            // For an S3 id, a request with a fileticket query value is redirected to S3; any other
            // caller, including one with no HTTP context, gets the content loaded into the reader.
            return S3File.IsS3File(FileId) ?
                HttpContext.Current.IsDirectFileRequest() ? RedirectToFileContent(FileId, HttpContext.Current) : GetS3FileContent(FileId, PortalId) :
                base.GetFileContent(FileId, PortalId);
        }

        public override IDataReader GetFiles(int PortalId, int FolderID)
        {
            return S3Folder.IsS3Folder(FolderID) ?
                GetFiles(PortalId, PortalSettings.Current.S3Service().GetBucketById(FolderID)) :
                base.GetFiles(PortalId, FolderID);
        }

        public override int AddFile(int PortalId, string FileName, string Extension, long Size, int Width, int Height, string ContentType, string Folder, int FolderID)
        {
            // This guard and the ones below throw InvalidOperationException for S3 folders, files
            // and paths before anything reaches the database.
            if (S3Folder.IsS3Folder(FolderID))
                throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "Cannot add file to reserved location \"{0}\"", Folder));

            return base.AddFile(PortalId, FileName, Extension, Size, Width, Height, ContentType, Folder, FolderID);
        }

        public override void UpdateFile(int FileId, string FileName, string Extension, long Size, int Width, int Height, string ContentType, string Folder, int FolderID)
        {
            if (S3File.IsS3File(FileId))
                throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "Cannot update file in reserved location \"{0}\"", Folder));

            base.UpdateFile(FileId, FileName, Extension, Size, Width, Height, ContentType, Folder, FolderID);
        }

        public override void UpdateFileContent(int FileId, byte[] Content)
        {
            if (S3File.IsS3File(FileId))
                throw new InvalidOperationException("Cannot update file content in reserved location.");

            base.UpdateFileContent(FileId, Content);
        }

        public override void DeleteFile(int PortalId, string FileName, int FolderID)
        {
            if (S3Folder.IsS3Folder(FolderID))
                throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "Cannot delete file \"{0}\" in reserved location.", FileName));

            base.DeleteFile(PortalId, FileName, FolderID);
        }

        public override IDataReader GetFolder(int PortalID, int FolderID)
        {
            // The folder record is rebuilt from the matching bucket's name instead of being read
            // from the database.
            return S3Folder.IsS3Folder(FolderID) ?
                new S3Folder(PortalID, PortalSettings.Current.S3Service().GetBucketById(FolderID).Name).ToReader() :
                base.GetFolder(PortalID, FolderID);
        }

        public override IDataReader GetFolder(int PortalID, string FolderPath)
        {
            return S3Folder.IsS3Folder(FolderPath) ?
                new S3Folder(PortalID, PortalSettings.Current.S3Service().GetBucketByPath(FolderPath).Name).ToReader() :
                base.GetFolder(PortalID, FolderPath);
        }

        public override IDataReader GetFoldersByPortal(int PortalID)
        {
            // With administrator credentials set, the SQL folder rows are followed by one root
            // folder row and then one row per bucket carrying its creation date, all chained into
            // a single reader.
            return PortalSettings.Current.HasS3Service() ?
                    base.GetFoldersByPortal(PortalID).Union(S3Folder.GetRootFolder(PortalID)).Union(PortalSettings.Current.S3Service().GetAllBuckets().Select(bucket => new S3Folder(PortalID, bucket.Name, bucket.CreationDate))) :
                    base.GetFoldersByPortal(PortalID);
        }

        public override IDataReader GetFolderPermissionsByFolderPath(int PortalID, string FolderPath, int PermissionID)
        {
            // S3 paths get one synthetic permission row tied to the bucket's folder id instead of
            // stored permissions; PermissionID is not used for them.
            return S3Folder.IsS3Folder(FolderPath) ?
                    new S3Permission(PortalID, FolderPath).ToEnumerable().ToReader() :
                    base.GetFolderPermissionsByFolderPath(PortalID, FolderPath, PermissionID);
        }

        public override void DeleteFolder(int PortalID, string FolderPath)
        {
            if (S3Folder.IsS3Folder(FolderPath))
                throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "Cannot delete system folder \"{0}\"", FolderPath));

            base.DeleteFolder(PortalID, FolderPath);
        }

        public override int AddFolder(int PortalID, string FolderPath, int StorageLocation, bool IsProtected, bool IsCached, DateTime LastUpdated, int createdByUserID)
        {
            if (S3Folder.IsS3Folder(FolderPath))
                throw new InvalidOperationException("Cannot create folder under reserved location \"Amazon.S3\"");

            return base.AddFolder(PortalID, FolderPath, StorageLocation, IsProtected, IsCached, LastUpdated, createdByUserID);
        }

        public override void UpdateFolder(int PortalID, int FolderID, string FolderPath, int StorageLocation, bool IsProtected, bool IsCached, DateTime LastUpdated, int lastModifiedByUserID)
        {
            if (S3Folder.IsS3Folder(FolderID))
                throw new InvalidOperationException("Cannot update folder under reserved location \"Amazon.S3\"");

            base.UpdateFolder(PortalID, FolderID, FolderPath, StorageLocation, IsProtected, IsCached, LastUpdated, lastModifiedByUserID);
        }

        private static IDataReader GetFile(string fileName, int portalId, Bucket bucket)
        {
            // A name that no object has gives a reader without rows.
            return PortalSettings.Current.S3Service().ListObjects(bucket.Name, null)
                                                     .OfType<ObjectEntry>()
                                                     .Where(entry => entry.Name == fileName)
                                                     .Select(entry => entry.ToS3File(portalId, bucket.Name))
                                                     .ToReader();
        }

        private static IDataReader GetFiles(int portalId, Bucket bucket)
        {
            // Lists with an empty prefix and returns every object in the bucket as a file row.
            return PortalSettings.Current.S3Service().ListObjects(bucket.Name, string.Empty)
                                                     .OfType<ObjectEntry>()
                                                     .Select(entry => entry.ToS3File(portalId, bucket.Name))
                                                     .ToReader();
        }

        private static BucketObjectPair GetBucketObjectPair(int FileId, IEnumerable<Bucket> buckets)
        {
            // Scans every object in every bucket; null when no object maps to the id, the first
            // when ETags repeat.
            return buckets.SelectMany(bucket => PortalSettings.Current.S3Service().ListObjects(bucket.Name, null)
                                                                                  .OfType<ObjectEntry>()
                                                                                  .Where(entry => entry.FileId() == FileId)
                                                                                  .Select(entry => new BucketObjectPair(bucket, entry)))
                          .FirstOrDefault();
        }

        private static IDataReader GetFileById(int FileId, int PortalId, IEnumerable<Bucket> buckets)
        {
            var bucketObjectPair = GetBucketObjectPair(FileId, buckets);
            // An empty reader rather than null when no object matches, so callers can still call
            // Read.
            if (bucketObjectPair == null)
                return Enumerable.Empty<S3File>().ToReader();
            return bucketObjectPair.ToS3File(PortalId).ToReader();
        }

        protected virtual IDataReader GetS3FileContent(int fileId, int portalId)
        {
            // This service lists the buckets and downloads the bytes; the object scan in
            // GetBucketObjectPair builds its own service per bucket.
            var service = PortalSettings.Current.S3Service();
            var bucketObjectPair = GetBucketObjectPair(fileId, service.GetAllBuckets());
            if (bucketObjectPair == null)
                return Enumerable.Empty<S3File>().ToReader();
            var s3File = bucketObjectPair.ToS3File(portalId);

            // Downloads by the object's Key, while the redirect below builds its URL from the
            // entry's Name.
            s3File.Content = service.GetObjectBytes(bucketObjectPair.Bucket.Name, bucketObjectPair.ObjectEntry.Key);

            return s3File.ToReader();
        }

        private static IDataReader RedirectToFileContent(int FileId, HttpContext context)
        {
            var bucketObjectPair = GetBucketObjectPair(FileId, PortalSettings.Current.S3Service().GetAllBuckets());
            if (bucketObjectPair == null)
                return Enumerable.Empty<S3File>().ToReader();

            context.Response.StatusCode = 301;
            context.Response.Status = "301 Moved Permanently";
            // Path-style URL with the bucket as the first segment; Uri.EscapeDataString turns a
            // name such as "a b/c.txt" into "a%20b%2Fc.txt".
            context.Response.RedirectLocation = string.Format(CultureInfo.InvariantCulture, "https://s3.amazonaws.com/{0}/{1}", bucketObjectPair.Bucket.Name, Uri.EscapeDataString(bucketObjectPair.ObjectEntry.Name));
            // In classic ASP.NET, End stops the request by raising ThreadAbortException, so the
            // return below is reached only if End returns.
            context.Response.End();

            // A file row with empty content for callers that continue after End.
            return new S3File { Content = new byte[0] }.ToReader();
        }

        public override IDataReader GetProfile(int UserId, int PortalId)
        {
            // Runs before every profile read; after the first call it only takes the lock and
            // finds the flag set.
            EnsureS3ProfileProperties();
            return base.GetProfile(UserId, PortalId);
        }

        protected virtual void EnsureS3ProfileProperties()
        {
            lock (ensureLock)
            if (!isEnsured)
            {
                // Set inside the lock before the definitions are added; other threads wait on the
                // lock and then see it set.
                isEnsured = true;

                foreach (PortalInfo portal in new PortalController().GetPortals())
                {
                    // Adds the key and secret definitions to each portal where missing, using the
                    // names from the authorization provider's settings.
                    Extensions.EnsureProfilePropertyExists(AmazonS3Extensions.S3KeyProfilePropertyName, portal.PortalID);
                    Extensions.EnsureProfilePropertyExists(AmazonS3Extensions.S3SecretProfilePropertyName, portal.PortalID);
                }
            }
        }
    }
}
