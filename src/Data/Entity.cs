/*
 * Entity envelope that adds code, editing user, modified flag, revision and new-item flag to item
 * metadata.
 */
namespace ApiSamples.Data
{
    public class Entity<T> : ObjectItem<T>
    {
        public string Code { get; set; }

        public ObjectRef EditingUser { get; set; }

        public bool Modified { get; set; }

        public long Revision { get; set; }

        public bool IsNew { get; set; }
    }
}
