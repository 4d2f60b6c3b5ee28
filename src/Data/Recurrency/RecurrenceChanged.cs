/*
 * Pairs a Guid identifier with an integer index in a plain mutable object; both values can be
 * passed to the constructor or set later through the properties.
 */
namespace ApiSamples.Data.Recurrency
{
    using System;

    public class RecurrenceChanged
    {
        private Guid id;
        private int index;

        public RecurrenceChanged()
        {
        }

        public RecurrenceChanged(Guid id, int index)
        {
            this.Id = id;
            this.Index = index;
        }

        public Guid Id
        {
            get => 
                this.id;
            set => 
                this.id = value;
        }

        public int Index
        {
            get => 
                this.index;
            set => 
                this.index = value;
        }
    }
}
