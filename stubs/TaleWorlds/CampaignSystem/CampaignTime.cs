// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System;

namespace TaleWorlds.CampaignSystem
{
    /// <summary>
    /// Time is held as hours in a double, with 24 hours to a day and 84 days to a year, so Years(1)
    /// is 2016 hours. Now reads the campaign's current time, or 0 without a campaign. ToString on
    /// 50 hours gives "day 2, hour 2".
    /// </summary>
    public struct CampaignTime : IComparable<CampaignTime>
    {
        private const double HoursInDay = 24.0;
        private const double DaysInYear = 84.0;

        private readonly double _hours;

        private CampaignTime(double hours)
        {
            _hours = hours;
        }

        public static CampaignTime Now => new CampaignTime(Campaign.Current?.CurrentTime ?? 0.0);

        public static CampaignTime Zero => new CampaignTime(0.0);

        public double ToHours => _hours;

        public double ToDays => _hours / HoursInDay;

        public float CurrentHourInDay => (float)(_hours % HoursInDay);

        public float ElapsedHoursUntilNow => (float)(Now._hours - _hours);

        public float ElapsedDaysUntilNow => (float)((Now._hours - _hours) / HoursInDay);

        public float ElapsedYearsUntilNow => (float)((Now._hours - _hours) / (HoursInDay * DaysInYear));

        public static CampaignTime Hours(float hours) => new CampaignTime(hours);

        public static CampaignTime Days(float days) => new CampaignTime(days * HoursInDay);

        public static CampaignTime Years(float years) => new CampaignTime(years * HoursInDay * DaysInYear);

        public static CampaignTime DaysFromNow(float days) => new CampaignTime(Now._hours + days * HoursInDay);

        public static CampaignTime operator +(CampaignTime a, CampaignTime b) => new CampaignTime(a._hours + b._hours);

        public static CampaignTime operator -(CampaignTime a, CampaignTime b) => new CampaignTime(a._hours - b._hours);

        public static bool operator <(CampaignTime a, CampaignTime b) => a._hours < b._hours;

        public static bool operator >(CampaignTime a, CampaignTime b) => a._hours > b._hours;

        public static bool operator <=(CampaignTime a, CampaignTime b) => a._hours <= b._hours;

        public static bool operator >=(CampaignTime a, CampaignTime b) => a._hours >= b._hours;

        public static bool operator ==(CampaignTime a, CampaignTime b) => a._hours == b._hours;

        public static bool operator !=(CampaignTime a, CampaignTime b) => a._hours != b._hours;

        public int CompareTo(CampaignTime other) => _hours.CompareTo(other._hours);

        public override bool Equals(object obj) => obj is CampaignTime other && other._hours == _hours;

        public override int GetHashCode() => _hours.GetHashCode();

        public override string ToString() => "day " + Math.Floor(ToDays) + ", hour " + Math.Floor(CurrentHourInDay);
    }
}
