using track.application.Interfaces;
using track.domain.Helpers;

// Callers reach this class through "using track.application.Helpers;", most of them without importing
// track.domain.Helpers, and it reads the parameters through ILogicContext, so it is declared in that namespace.
namespace track.application.Helpers
{
    /// <summary>
    /// Rounds worked time and task time with the blocks set in the parameters.
    /// </summary>
    public static class TimeRoundingHelper
    {
        /// <summary>
        /// Effective work time rounded to RoundEffectiveWorkTime-minute blocks when RoundEffectiveWork is on
        /// (RoundEffectiveWorkUp: half a block or more goes up, otherwise the remainder is cut); unchanged when off.
        /// </summary>
        public static TimeSpan RoundEffectiveHours(ILogicContext logic, TimeSpan workHours)
        {
            var parameters = logic?.Parameters?.ParametersDto;

            // No context, no parameters, the switch off, or a block of zero or fewer minutes all
            // return the time unchanged. This also keeps a zero block out of RoundTimeSpan.
            if (parameters == null || !parameters.RoundEffectiveWork || parameters.RoundEffectiveWorkTime <= 0)
                return workHours;

            return Conversions.RoundTimeSpan(workHours, parameters.RoundEffectiveWorkTime, parameters.RoundEffectiveWorkUp);
        }

        /// <summary>
        /// Task time rounded to RoundTaskWorkTime-minute blocks when RoundTaskWork is on
        /// (RoundTaskWorkUp: half a block or more goes up, otherwise the remainder is cut); unchanged when off.
        /// </summary>
        public static TimeSpan RoundTaskTime(ILogicContext logic, TimeSpan taskTime)
        {
            var parameters = logic?.Parameters?.ParametersDto;

            // Same guards as RoundEffectiveHours, applied to the task settings.
            if (parameters == null || !parameters.RoundTaskWork || parameters.RoundTaskWorkTime <= 0)
                return taskTime;

            return Conversions.RoundTimeSpan(taskTime, parameters.RoundTaskWorkTime, parameters.RoundTaskWorkUp);
        }
    }
}
