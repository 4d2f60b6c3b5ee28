/*
 * List result holding an item array and a too-many-items flag.
 */
using Json = Newtonsoft.Json;

namespace ApiSamples.Data
{
    public class ObjectList<T>
    {
        public bool IsTooManyItems { get; set; }

        public T[] Items { get; set; }
    }
}
