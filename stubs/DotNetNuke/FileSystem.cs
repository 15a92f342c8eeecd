// Stand-in for the DotNetNuke portal (a host program, not rebuilt): its folder and file records.
using System;

namespace DotNetNuke.Services.FileSystem
{
    public class FolderInfo
    {
        public int PortalID { get; set; }
        public int FolderID { get; set; }
        public string FolderPath { get; set; }
        public DateTime LastUpdated { get; set; }
    }

    public class FileInfo
    {
        public int FileID { get; set; }
        public int PortalID { get; set; }
        public string FileName { get; set; }
        public int FolderID { get; set; }
        public string Folder { get; set; }
        public long Size { get; set; }
        public byte[] Content { get; set; }
    }
}
