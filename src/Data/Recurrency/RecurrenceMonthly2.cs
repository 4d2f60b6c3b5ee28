/*
 * Describes a monthly recurrence chosen by week of the month and week days instead of a day
 * number, with a period count, on top of the fields held by RecurrenceBase; Type reports Monthly2.
 */
namespace ApiSamples.Data.Recurrency
{
    using System;

    public class RecurrenceMonthly2 : RecurrenceBase
    {
        private int periodicity;
        private DWeekOfMonth weekOfMonth;
        private DWeekDays weekDays;

        public RecurrenceMonthly2()
        {
        }

        /// <summary>
        /// Optional count and endDate fall back to 0 and DateTime.MinValue and are forwarded to the
        /// base constructor; the three recurrence values are stored exactly as passed, with no
        /// range checks here.
        /// </summary>
        public RecurrenceMonthly2(Guid id, DRecurrenceRange range, int periodicity, DWeekOfMonth weekOfMonth, DWeekDays weekDays, int count = 0, DateTime endDate = new DateTime()) : base(id, range, count, endDate)
        {
            this.Periodicity = periodicity;
            this.WeekOfMonth = weekOfMonth;
            this.WeekDays = weekDays;
        }

        public int Periodicity
        {
            get => 
                this.periodicity;
            set => 
                this.periodicity = value;
        }

        public override DRecurrenceType Type =>
            DRecurrenceType.Monthly2;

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
