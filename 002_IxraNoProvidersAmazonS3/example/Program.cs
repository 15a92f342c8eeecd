/*
 * Runs once from the command line. The setup comes first: PermissionProvider.Instance() below
 * returns the instance registered here, and the current portal settings and current user are set
 * before any provider call. The run then adds the portal's root folder and reads the folder list
 * into FolderInfo records. For each folder it prints the view check and every file's content.
 * Last, it tries to add a file to the last folder read and prints the refusal.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using IxraNo.Providers.AmazonS3.Data;
using IxraNo.Providers.AmazonS3.Permissions;
using DotNetNuke.ComponentModel;
using DotNetNuke.Entities.Portals;
using DotNetNuke.Entities.Users;
using DotNetNuke.Security.Permissions;
using DotNetNuke.Services.FileSystem;

namespace IxraNo.Providers.AmazonS3.Example
{
    /// <summary>
    /// Plays the portal's part: registers a portal, its administrator with the storage keys given,
    /// and the providers, then calls them as the portal would and prints what comes back. The
    /// storage is the folder that LITS3_FOLDER names.
    /// </summary>
    internal class Program
    {
        private const int PortalId = 0;
        private const int AdministratorId = 1;

        private static void Main(string[] args)
        {
            // Exactly two arguments are required. Anything else prints the usage line and exits
            // before anything is registered.
            if (args.Length != 2)
            {
                Console.WriteLine("Usage: IxraNo.Providers.AmazonS3.Example [S3Key] [S3Secret]   (storage folder in LITS3_FOLDER)");
                return;
            }

            PortalController.AddPortal(new PortalInfo { PortalID = PortalId });
            var administrator = new UserInfo { PortalID = PortalId, UserID = AdministratorId };
            // These profile property names are the same strings given below as keyProfileProperty
            // and secretProfileProperty in the authorization provider's settings.
            administrator.Profile.SetProfileProperty("S3Key", args[0]);
            administrator.Profile.SetProfileProperty("S3Secret", args[1]);
            UserController.AddUser(administrator);
            ComponentFactory.RegisterComponentSettings<AmazonS3AuthorizationProvider>(new Dictionary<string, string> { { "keyProfileProperty", "S3Key" }, { "secretProfileProperty", "S3Secret" } });
            ComponentFactory.RegisterComponentSettings<AmazonS3DataProvider>(new Dictionary<string, string>());
            ComponentFactory.RegisterComponentInstance<PermissionProvider>(new AmazonS3AuthorizationProvider());
            // The portal's AdministratorId and the current user's UserID are both 1, so the acting
            // user is the portal's administrator.
            PortalSettings.Current = new PortalSettings { PortalId = PortalId, AdministratorId = AdministratorId };
            UserController.SetCurrentUserInfo(administrator);

            var dataProvider = new AmazonS3DataProvider();
            // An empty FolderPath stands for the portal's root folder, which is added before the
            // folders are listed.
            dataProvider.AddFolder(PortalId, string.Empty, 0, false, false, DateTime.Now, AdministratorId);

            Console.WriteLine("Profile:");
            using (IDataReader profile = dataProvider.GetProfile(AdministratorId, PortalId))
                while (profile.Read())
                    Console.WriteLine("  {0} = {1}", profile["PropertyName"], profile["PropertyValue"]);

            var folders = new List<FolderInfo>();
            // The folders are gathered into a list, so this reader is closed before the per-folder
            // readers below are opened.
            using (IDataReader reader = dataProvider.GetFoldersByPortal(PortalId))
                while (reader.Read())
                    folders.Add(new FolderInfo { PortalID = PortalId, FolderID = (int)reader["FolderID"], FolderPath = (string)reader["FolderPath"] });

            foreach (FolderInfo folder in folders)
            {
                Console.WriteLine("Folder {0} \"{1}\": CanViewFolder {2}", folder.FolderID, folder.FolderPath, PermissionProvider.Instance().CanViewFolder(folder));
                using (IDataReader files = dataProvider.GetFiles(PortalId, folder.FolderID))
                    while (files.Read())
                        using (IDataReader content = dataProvider.GetFileContent((int)files["FileID"], PortalId))
                            if (content.Read())
                                Console.WriteLine("  File {0} \"{1}\" ({2} bytes): {3}", files["FileID"], files["FileName"], files["Size"], Encoding.UTF8.GetString((byte[])content["Content"]));
            }

            try
            {
                // The last folder read is the target. With no folders, the index would be -1 and
                // the indexer would throw ArgumentOutOfRangeException, which the catch below does
                // not take.
                FolderInfo bucketFolder = folders[folders.Count - 1];
                // Size, width and height are passed as zero, and the returned id is not used.
                dataProvider.AddFile(PortalId, "new.txt", "txt", 0, 0, 0, "text/plain", bucketFolder.FolderPath, bucketFolder.FolderID);
            }
            catch (InvalidOperationException exception)
            {
                Console.WriteLine("Refused: " + exception.Message);
            }
        }
    }
}
