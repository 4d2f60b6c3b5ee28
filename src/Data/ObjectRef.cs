/*
 * Small reference types for API objects: ObjectRef prints as its title, and ObjectId, which pairs
 * an id with a URL, prints as that URL.
 */
using System;

namespace ApiSamples.Data
{
    public class ObjectRef
    {
        public string Url { get; set; }
        public string Title { get; set; }
        public override string ToString() { return Title; }
    }

    public class ObjectId
    {
        public Guid Id { get; set; }
        public string Url { get; set; }
        public override string ToString() { return Url; }
    }
}
