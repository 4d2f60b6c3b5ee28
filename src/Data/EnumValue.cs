/*
 * Pairs a value with a display title, which ToString returns unchanged.
 */
using Json = Newtonsoft.Json;

namespace ApiSamples.Data
{
    public class EnumValue<T>
    {
        public T Value { get; set; }

        public string Title { get; set; }

        public override string ToString()
        {
            return Title;
        }
    }
}
