using LitS3;

namespace IxraNo.Providers.AmazonS3
{
    /// <summary>
    /// An object together with the bucket that holds it.
    /// </summary>
    internal class BucketObjectPair
    {
        public BucketObjectPair(Bucket bucket, ObjectEntry objectEntry)
        {
            Bucket = bucket;
            ObjectEntry = objectEntry;
        }

        public Bucket Bucket { get; private set; }
        public ObjectEntry ObjectEntry { get; private set; }

        public S3File ToS3File(int portalId)
        {
            return ObjectEntry.ToS3File(portalId, Bucket.Name);
        }
    }
}
