using DotNetNuke.Services.FileSystem;

namespace IxraNo.Providers.AmazonS3
{
    /// <summary>
    /// An object of a bucket as the portal's file record; its id is made from the object's ETag.
    /// </summary>
    public class S3File : FileInfo
    {
        public static int MakeId(string eTag)
        {
            return S3Folder.MakeId(eTag);
        }

        public static bool IsS3File(int fileId)
        {
            return fileId < 0;
        }
    }
}
