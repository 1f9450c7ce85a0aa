namespace SportsData
{
    /// <summary>
    /// Input of the debug transform that moves the daily reward cycle one day on; it carries no
    /// values.
    /// </summary>
    public struct StepForwardDailyRewardDayParams : TransformApi.IParams
    {
    }
}
