using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using IxraNo.Providers.AmazonS3;
using IxraNo.Providers.AmazonS3.Data;
using IxraNo.Providers.AmazonS3.Permissions;
using DotNetNuke.ComponentModel;
using DotNetNuke.Entities.Portals;
using DotNetNuke.Entities.Profile;
using DotNetNuke.Entities.Users;
using DotNetNuke.Security.Permissions;
using DotNetNuke.Services.FileSystem;
using Xunit;

namespace IxraNo.Tests
{
    /// <summary>
    /// A portal as the example plays it: portal 0 with its administrator (user 1, whose keys own
    /// the buckets alpha and beta), a visitor without keys (user 2), and a user whose key owns
    /// another bucket (user 3); the storage is a temporary folder.
    /// </summary>
    public class StoragePortal
    {
        public readonly string StorageFolder = Programs.NewFolder();
        public readonly UserInfo Administrator = User(1, "KEY1");
        public readonly UserInfo Visitor = User(2, null);
        public readonly UserInfo OtherKeyUser = User(3, "KEY2");
        public readonly int SqlFolderId;

        public StoragePortal()
        {
            Write("KEY1/alpha/a.txt", "hello");
            Write("KEY1/beta/b.txt", "bye");
            Write("KEY2/theirs/t.txt", "not yours");
            Environment.SetEnvironmentVariable("LITS3_FOLDER", StorageFolder);

            PortalController.AddPortal(new PortalInfo { PortalID = 0 });
            new[] { Administrator, Visitor, OtherKeyUser }.ToList().ForEach(UserController.AddUser);
            ComponentFactory.RegisterComponentInstance<PermissionProvider>(new AmazonS3AuthorizationProvider());
            PortalSettings.Current = new PortalSettings { PortalId = 0, AdministratorId = 1 };
            SqlFolderId = new AmazonS3DataProvider().AddFolder(0, "Images/", 0, false, false, DateTime.Now, 1);
        }

        private void Write(string path, string content)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(StorageFolder, path)));
            File.WriteAllText(Path.Combine(StorageFolder, path), content);
        }

        private static UserInfo User(int userId, string key)
        {
            var user = new UserInfo { PortalID = 0, UserID = userId };
            user.Profile.SetProfileProperty("S3Key", key);
            user.Profile.SetProfileProperty("S3Secret", key == null ? null : "secret");
            return user;
        }
    }

    public class StorageProviderTests : IClassFixture<StoragePortal>
    {
        private readonly StoragePortal portal;
        private readonly AmazonS3DataProvider provider = new AmazonS3DataProvider();
        private readonly PermissionProvider permissions = PermissionProvider.Instance();

        public StorageProviderTests(StoragePortal portal)
        {
            this.portal = portal;
            // No settings: the profile property names fall back to S3Key and S3Secret.
            ComponentFactory.RegisterComponentSettings<AmazonS3AuthorizationProvider>(new Dictionary<string, string>());
            PortalSettings.Current.AdministratorId = portal.Administrator.UserID;
            UserController.SetCurrentUserInfo(portal.Administrator);
        }

        private static List<object> Column(IDataReader reader, string name)
        {
            var values = new List<object>();
            using (reader)
                while (reader.Read())
                    values.Add(reader[name]);
            return values;
        }

        private int FolderId(string path)
        {
            return (int)Column(provider.GetFolder(0, path), "FolderID").Single();
        }

        private int FileId(string bucket, string fileName)
        {
            return (int)Column(provider.GetFile(fileName, 0, FolderId("Amazon.S3/" + bucket + "/")), "FileID").Single();
        }

        [Fact]
        public void ExampleProgramPrintsTheStorageSeenThroughTheProviders()
        {
            string output = Programs.RunBuilt("IxraNo.Providers.AmazonS3.Example.exe", "KEY1 secret", portal.StorageFolder);

            Assert.Contains("S3Key = KEY1", output);
            Assert.Contains("\"Amazon.S3/alpha/\": CanViewFolder True", output);
            Assert.Contains("\"a.txt\" (5 bytes): hello", output);
            Assert.Contains("\"Amazon.S3/beta/\": CanViewFolder True", output);
            Assert.DoesNotContain("theirs", output);
            Assert.Contains("Refused: ", output);
        }

        [Fact]
        public void FoldersByPortalAddTheRootAndBucketsOnlyWhenTheAdministratorHasKeys()
        {
            Assert.Equal(new object[] { "Images/", "Amazon.S3/", "Amazon.S3/alpha/", "Amazon.S3/beta/" }, Column(provider.GetFoldersByPortal(0), "FolderPath"));

            PortalSettings.Current.AdministratorId = portal.Visitor.UserID;
            Assert.Equal(new object[] { "Images/" }, Column(provider.GetFoldersByPortal(0), "FolderPath"));
        }

        [Fact]
        public void BucketFolderIsFoundByIdAndByPath()
        {
            int betaId = (int)Column(provider.GetFoldersByPortal(0), "FolderID")[3];

            Assert.Equal(new object[] { "Amazon.S3/beta/" }, Column(provider.GetFolder(0, betaId), "FolderPath"));
            Assert.Equal(new object[] { betaId }, Column(provider.GetFolder(0, "Amazon.S3/beta/"), "FolderID"));
        }

        [Fact]
        public void BucketFilesAreListedAndFoundByNameAndById()
        {
            int alphaId = FolderId("Amazon.S3/alpha/");

            Assert.Equal(new object[] { "a.txt" }, Column(provider.GetFiles(0, alphaId), "FileName"));
            Assert.Equal(new object[] { 5L }, Column(provider.GetFile("a.txt", 0, alphaId), "Size"));
            Assert.Empty(Column(provider.GetFile("none.txt", 0, alphaId), "Size"));
            Assert.Empty(Column(provider.GetFileById(int.MinValue, 0), "FileName"));
            Assert.Equal(new object[] { "b.txt" }, Column(provider.GetFileById(FileId("beta", "b.txt"), 0), "FileName"));
            Assert.Equal(new object[] { "Amazon.S3/alpha/" }, Column(provider.GetFileById(FileId("alpha", "a.txt"), 0), "Folder"));
        }

        [Fact]
        public void FileContentIsTheObjectOrARedirectForAFileTicket()
        {
            int fileId = FileId("alpha", "a.txt");
            Assert.Equal("hello", Encoding.UTF8.GetString((byte[])Column(provider.GetFileContent(fileId, 0), "Content").Single()));
            Assert.Empty(Column(provider.GetFileContent(int.MinValue, 0), "Content"));

            var response = new HttpResponse(new StringWriter());
            HttpContext.Current = new HttpContext(new HttpRequest("LinkClick.aspx", "http://portal/LinkClick.aspx?fileticket=abc", "fileticket=abc"), response);
            try
            {
                provider.GetFileContent(fileId, 0);
            }
            finally
            {
                HttpContext.Current = null;
            }
            Assert.Equal(301, response.StatusCode);
            Assert.Equal("https://s3.amazonaws.com/alpha/a.txt", response.RedirectLocation);
        }

        [Fact]
        public void WritesUnderStorageAreRefused()
        {
            int alphaId = FolderId("Amazon.S3/alpha/");
            int fileId = FileId("alpha", "a.txt");

            Assert.Throws<InvalidOperationException>(() => provider.AddFile(0, "n.txt", "txt", 1, 0, 0, "text/plain", "Amazon.S3/alpha/", alphaId));
            Assert.Throws<InvalidOperationException>(() => provider.UpdateFile(fileId, "n.txt", "txt", 1, 0, 0, "text/plain", "Amazon.S3/alpha/", alphaId));
            Assert.Throws<InvalidOperationException>(() => provider.UpdateFileContent(fileId, new byte[1]));
            Assert.Throws<InvalidOperationException>(() => provider.DeleteFile(0, "a.txt", alphaId));
            Assert.Throws<InvalidOperationException>(() => provider.AddFolder(0, "Amazon.S3/new/", 0, false, false, DateTime.Now, 1));
            Assert.Throws<InvalidOperationException>(() => provider.UpdateFolder(0, alphaId, "Amazon.S3/alpha/", 0, false, false, DateTime.Now, 1));
            Assert.Throws<InvalidOperationException>(() => provider.DeleteFolder(0, "Amazon.S3/alpha/"));
            Assert.True(File.Exists(Path.Combine(portal.StorageFolder, "KEY1", "alpha", "a.txt")));
        }

        [Fact]
        public void WritesAndReadsOutsideStoragePassToSql()
        {
            int folderId = provider.AddFolder(0, "Docs/", 0, false, false, DateTime.Now, 1);
            provider.UpdateFolder(0, folderId, "Papers/", 0, false, false, DateTime.Now, 1);
            Assert.Equal(new object[] { folderId }, Column(provider.GetFolder(0, "Papers/"), "FolderID"));

            int fileId = provider.AddFile(0, "n.txt", "txt", 2, 0, 0, "text/plain", "Papers/", folderId);
            provider.UpdateFile(fileId, "m.txt", "txt", 2, 0, 0, "text/plain", "Papers/", folderId);
            provider.UpdateFileContent(fileId, new byte[] { 1, 2 });
            Assert.Equal(new object[] { "m.txt" }, Column(provider.GetFiles(0, folderId), "FileName"));
            Assert.Equal(new object[] { fileId }, Column(provider.GetFile("m.txt", 0, folderId), "FileID"));
            Assert.Equal(new object[] { "Papers/" }, Column(provider.GetFileById(fileId, 0), "Folder"));
            Assert.Equal(new byte[] { 1, 2 }, Column(provider.GetFileContent(fileId, 0), "Content").Single());

            provider.DeleteFile(0, "m.txt", folderId);
            provider.DeleteFolder(0, "Papers/");
            Assert.Empty(Column(provider.GetFiles(0, folderId), "FileName"));
            Assert.Empty(Column(provider.GetFolder(0, folderId), "FolderPath"));
        }

        [Fact]
        public void BucketFolderHasOnePermissionRow()
        {
            Assert.Equal(new object[] { "Amazon.S3/alpha/" }, Column(provider.GetFolderPermissionsByFolderPath(0, "Amazon.S3/alpha/", 0), "FolderPath"));
            Assert.Empty(Column(provider.GetFolderPermissionsByFolderPath(0, "Images/", 0), "FolderPath"));
        }

        [Fact]
        public void ProfileReadFirstEnsuresTheKeyPropertiesInEveryPortal()
        {
            ComponentFactory.RegisterComponentSettings<AmazonS3AuthorizationProvider>(new Dictionary<string, string> { { "keyProfileProperty", "AccessKey" }, { "secretProfileProperty", "AccessSecret" } });
            PortalController.AddPortal(new PortalInfo { PortalID = 5 });

            Assert.Equal(new object[] { "AccessKey", "AccessSecret" }, Column(provider.GetProfile(1, 0), "PropertyName"));
            Assert.NotNull(ProfileController.GetPropertyDefinitionByName(5, "AccessSecret"));
        }

        [Fact]
        public void StorageFoldersAreVisibleWhenTheKeysReachTheBucket()
        {
            var root = S3Folder.GetRootFolder(0);
            var alpha = new S3Folder(0, "alpha");
            var theirs = new S3Folder(0, "theirs");
            var sqlFolder = new FolderInfo { PortalID = 0, FolderID = portal.SqlFolderId, FolderPath = "Images/" };

            Assert.Equal(new[] { true, true, false, true }, new[] { root, alpha, theirs, sqlFolder }.Select(permissions.CanViewFolder));

            UserController.SetCurrentUserInfo(portal.Visitor);
            Assert.Equal(new[] { true, true, false, false }, new[] { root, alpha, theirs, sqlFolder }.Select(permissions.CanViewFolder));

            UserController.SetCurrentUserInfo(portal.OtherKeyUser);
            Assert.Equal(new[] { false, true, false }, new[] { alpha, theirs, new S3Folder(0, "nowhere") }.Select(permissions.CanViewFolder));
        }

        [Fact]
        public void ReadPermissionOnStorageFoldersAnswersAsCanViewFolder()
        {
            Func<FolderInfo, FolderPermissionCollection> permissionsOf = folder => new FolderPermissionCollection { new FolderPermissionInfo { PortalID = 0, FolderID = folder.FolderID, FolderPath = folder.FolderPath } };
            var theirs = permissionsOf(new S3Folder(0, "theirs"));

            Assert.True(permissions.HasFolderPermission(permissionsOf(new S3Folder(0, "alpha")), "READ"));
            Assert.False(permissions.HasFolderPermission(theirs, "READ"));
            Assert.True(permissions.HasFolderPermission(theirs, "WRITE"));

            UserController.SetCurrentUserInfo(portal.Visitor);
            Assert.False(permissions.HasFolderPermission(permissionsOf(new FolderInfo { FolderID = portal.SqlFolderId, FolderPath = "Images/" }), "READ"));
        }

        [Fact]
        public void StorageFoldersCannotBeChanged()
        {
            var sqlFolder = new FolderInfo { PortalID = 0, FolderID = portal.SqlFolderId, FolderPath = "Images/" };
            var checks = new Func<FolderInfo, bool>[] { permissions.CanAddFolder, permissions.CanAdminFolder, permissions.CanManageFolder, permissions.CanCopyFolder, permissions.CanDeleteFolder };

            foreach (var check in checks)
            {
                Assert.False(check(S3Folder.GetRootFolder(0)));
                Assert.False(check(new S3Folder(0, "alpha")));
                Assert.True(check(sqlFolder));
            }
        }
    }
}
