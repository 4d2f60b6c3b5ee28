/*
 * Describes a yearly recurrence fixed by a month number and a day number plus a period count,
 * extending RecurrenceBase with Type Yearly1.
 */
namespace ApiSamples.Data.Recurrency
{
    using System;

    public class RecurrenceYearly1 : RecurrenceBase
    {
        private int periodicity;
        private int month;
        private int day;

        public RecurrenceYearly1()
        {
        }

        /// <summary>
        /// Month and day are stored without any check, so a pairing such as month 2, day 31 is kept
        /// as given; count 0 and DateTime.MinValue are the defaults forwarded to the base with id
        /// and range.
        /// </summary>
        public RecurrenceYearly1(Guid id, DRecurrenceRange range, int periodicity, int month, int day, int count = 0, DateTime endDate = new DateTime()) : base(id, range, count, endDate)
        {
            this.Periodicity = periodicity;
            this.Month = month;
            this.Day = day;
        }

        public int Day
        {
            get => 
                this.day;
            set => 
                this.day = value;
        }

        public int Month
        {
            get => 
                this.month;
            set => 
                this.month = value;
        }

        public int Periodicity
        {
            get => 
                this.periodicity;
            set => 
                this.periodicity = value;
        }

        public override DRecurrenceType Type =>
            DRecurrenceType.Yearly1;
    }
}
