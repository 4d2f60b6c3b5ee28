/*
 * Item envelope that adds identity, info name, ETag, modification stamp and an optional deleted
 * flag around typed properties.
 */
using System;
using Json = Newtonsoft.Json;

namespace ApiSamples.Data
{
    public class ObjectItem<T> : ObjectProperties<T>
    {
        public Guid Id { get; set; }

        public string InfoName { get; set; }

        public string ETag { get; set; }

        public DateTimeOffset? ModifiedStamp { get; set; }

        public bool? IsMarkedAsDeleted { get; set; }
    }
}
