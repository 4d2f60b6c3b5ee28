/*
 * Describes a yearly recurrence picked by month, week of the month and week days, with a period
 * count; it extends RecurrenceBase, whose id, range, count and end date the constructor forwards,
 * and Type reports Yearly2.
 */
namespace ApiSamples.Data.Recurrency
{
    using System;

    public class RecurrenceYearly2 : RecurrenceBase
    {
        private int periodicity;
        private int month;
        private DWeekOfMonth weekOfMonth;
        private DWeekDays weekDays;

        public RecurrenceYearly2()
        {
        }

        /// <summary>
        /// Compared with RecurrenceYearly1, this shape stores weekOfMonth and weekDays in place of
        /// a day number; count and endDate default to 0 and DateTime.MinValue, and no value is
        /// checked.
        /// </summary>
        public RecurrenceYearly2(Guid id, DRecurrenceRange range, int periodicity, int month, DWeekOfMonth weekOfMonth, DWeekDays weekDays, int count = 0, DateTime endDate = new DateTime()) : base(id, range, count, endDate)
        {
            this.Periodicity = periodicity;
            this.Month = month;
            this.WeekOfMonth = weekOfMonth;
            this.WeekDays = weekDays;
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
            DRecurrenceType.Yearly2;

        public DWeekDays WeekDays
        {
            get => 
                this.weekDays;
            set => 
                this.weekDays = value;
        }

        public DWeekOfMonth WeekOfMonth
        {
            get => 
                this.weekOfMonth;
            set => 
                this.weekOfMonth = value;
        }
    }
}
