namespace Resto.Front.Api.ExciseStampControlPlugin.Enums
{
    /// <summary>
    /// How far back a stamp counts: one day, or DaysForCheckingExciseStamps days.
    /// </summary>
    internal enum TypeByTime
    {
        ByDay,
        ByMonth
    }
}
