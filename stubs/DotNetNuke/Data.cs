// Stand-in for the DotNetNuke portal (a host program, not rebuilt): its SQL data provider, which
// keeps the portal's folders and files in memory, so what is written through it can be read back.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using DotNetNuke.ComponentModel;
using DotNetNuke.Entities.Profile;
using DotNetNuke.Entities.Users;
using DotNetNuke.Security.Permissions;
using DotNetNuke.Services.FileSystem;

namespace DotNetNuke.Data
{
    public class SqlDataProvider
    {
        private static readonly List<FolderInfo> folders = new List<FolderInfo>();
        private static readonly List<FileInfo> files = new List<FileInfo>();
        /// <summary>
        /// One counter serves both files and folders, so their ids interleave (folder 1, file 2,
        /// and so on), whereas the portal's database numbers each table separately.
        /// </summary>
        private static int lastId;

        public virtual Dictionary<string, string> Settings
        {
            get { return ComponentFactory.GetComponentSettings<SqlDataProvider>() as Dictionary<string, string>; }
        }

        /// <summary>
        /// The rows as a SQL reader gives them: one column per public property, null as DBNull.
        /// </summary>
        private static IDataReader Rows<T>(IEnumerable<T> rows)
        {
            var table = new DataTable();
            var properties = typeof(T).GetProperties();
            foreach (var property in properties)
                table.Columns.Add(property.Name, property.PropertyType);
            foreach (T row in rows)
                table.Rows.Add(properties.Select(property => property.GetValue(row, null) ?? DBNull.Value).ToArray());
            return table.CreateDataReader();
        }

        private static FileInfo File(int FileId)
        {
            // An unknown id throws InvalidOperationException here, whereas the portal's update of
            // an id with no row changes nothing.
            return files.Single(file => file.FileID == FileId);
        }

        public virtual IDataReader GetFile(string FileName, int PortalId, int FolderID)
        {
            return Rows(files.Where(file => file.FileName == FileName && file.PortalID == PortalId && file.FolderID == FolderID));
        }

        public virtual IDataReader GetFileById(int FileId, int PortalId)
        {
            return Rows(files.Where(file => file.FileID == FileId && file.PortalID == PortalId));
        }

        /// <summary>
        /// The file's row, its Content column holding the bytes.
        /// </summary>
        public virtual IDataReader GetFileContent(int FileId, int PortalId)
        {
            return GetFileById(FileId, PortalId);
        }

        public virtual IDataReader GetFiles(int PortalId, int FolderID)
        {
            return Rows(files.Where(file => file.PortalID == PortalId && file.FolderID == FolderID));
        }

        public virtual int AddFile(int PortalId, string FileName, string Extension, long Size, int Width, int Height, string ContentType, string Folder, int FolderID)
        {
            // Extension, Width, Height and ContentType are dropped in this stub, whereas the
            // portal stores them with the file row.
            files.Add(new FileInfo { FileID = ++lastId, PortalID = PortalId, FileName = FileName, Size = Size, Folder = Folder, FolderID = FolderID });
            return lastId;
        }

        public virtual void UpdateFile(int FileId, string FileName, string Extension, long Size, int Width, int Height, string ContentType, string Folder, int FolderID)
        {
            FileInfo file = File(FileId);
            file.FileName = FileName;
            file.Size = Size;
            file.Folder = Folder;
            file.FolderID = FolderID;
        }

        public virtual void UpdateFileContent(int FileId, byte[] Content)
        {
            File(FileId).Content = Content;
        }

        public virtual void DeleteFile(int PortalId, string FileName, int FolderID)
        {
            files.RemoveAll(file => file.PortalID == PortalId && file.FileName == FileName && file.FolderID == FolderID);
        }

        public virtual IDataReader GetFolder(int PortalID, int FolderID)
        {
            return Rows(folders.Where(folder => folder.PortalID == PortalID && folder.FolderID == FolderID));
        }

        public virtual IDataReader GetFolder(int PortalID, string FolderPath)
        {
            return Rows(folders.Where(folder => folder.PortalID == PortalID && folder.FolderPath == FolderPath));
        }

        public virtual IDataReader GetFoldersByPortal(int PortalID)
        {
            return Rows(folders.Where(folder => folder.PortalID == PortalID));
        }

        /// <summary>
        /// The portal keeps no folder permission rows here, so none are found.
        /// </summary>
        public virtual IDataReader GetFolderPermissionsByFolderPath(int PortalID, string FolderPath, int PermissionID)
        {
            return Rows(Enumerable.Empty<FolderPermissionInfo>());
        }

        public virtual void DeleteFolder(int PortalID, string FolderPath)
        {
            folders.RemoveAll(folder => folder.PortalID == PortalID && folder.FolderPath == FolderPath);
        }

        public virtual int AddFolder(int PortalID, string FolderPath, int StorageLocation, bool IsProtected, bool IsCached, DateTime LastUpdated, int createdByUserID)
        {
            folders.Add(new FolderInfo { FolderID = ++lastId, PortalID = PortalID, FolderPath = FolderPath, LastUpdated = LastUpdated });
            return lastId;
        }

        public virtual void UpdateFolder(int PortalID, int FolderID, string FolderPath, int StorageLocation, bool IsProtected, bool IsCached, DateTime LastUpdated, int lastModifiedByUserID)
        {
            FolderInfo folder = folders.Single(candidate => candidate.PortalID == PortalID && candidate.FolderID == FolderID);
            folder.FolderPath = FolderPath;
            folder.LastUpdated = LastUpdated;
        }

        /// <summary>
        /// One row per profile property defined in the portal, with the user's value.
        /// </summary>
        public virtual IDataReader GetProfile(int UserId, int PortalId)
        {
            UserInfo user = UserController.GetUserById(PortalId, UserId);
            return Rows(ProfileController.GetPropertyDefinitionsByPortal(PortalId)
                .Select(definition => new { definition.PropertyName, PropertyValue = user.Profile.GetPropertyValue(definition.PropertyName) }));
        }
    }
}
