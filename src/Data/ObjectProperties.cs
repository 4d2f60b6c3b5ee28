/*
 * Base envelope holding a typed Properties payload, inherited by the item classes.
 */
namespace ApiSamples.Data
{
    public class ObjectProperties<T>
    {
        public T Properties { get; set; }
    }
}
