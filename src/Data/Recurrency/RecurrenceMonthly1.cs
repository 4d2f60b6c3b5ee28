/*
 * Describes a monthly recurrence by a period count and a day number, on top of the shared fields
 * kept by RecurrenceBase; Type reports Monthly1 so callers can tell this shape apart.
 */
namespace ApiSamples.Data.Recurrency
{
    using System;

    public class RecurrenceMonthly1 : RecurrenceBase
    {
        private int periodicity;
        private int day;

        public RecurrenceMonthly1()
        {
        }

        /// <summary>
        /// count and endDate default to 0 and DateTime.MinValue (new DateTime()) and go to the base
        /// constructor with id and range; periodicity and day are stored as given.
        /// </summary>
        public RecurrenceMonthly1(Guid id, DRecurrenceRange range, int periodicity, int day, int count = 0, DateTime endDate = new DateTime()) : base(id, range, count, endDate)
        {
            this.Periodicity = periodicity;
            this.Day = day;
        }

        public int Day
        {
            get => 
                this.day;
            set => 
                this.day = value;
        }

        public int Periodicity
        {
            get => 
                this.periodicity;
            set => 
                this.periodicity = value;
        }

        public override DRecurrenceType Type =>
            DRecurrenceType.Monthly1;
    }
}
