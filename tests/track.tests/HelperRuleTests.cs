/*
 * Calls DomainLogicHelper, BusinessCalendarHelper and Conversions.RoundTimeSpan directly on fixed
 * AppIdentifiers ids and calendar dates, with no data file or context, and checks the boolean,
 * count or TimeSpan each returns.
 */
using track.application.Helpers;
using track.domain;
using Xunit;

namespace track.tests
{
    // Rules the engine rests on: movement types, system faults, business days.
    public class HelperRuleTests
    {
        [Fact]
        public void MovementTypes_TaskMovementsCountOnlyWhenAsked()
        {
            // An entry after a break counts as an entry, while an exit from work never does.
            Assert.True(DomainLogicHelper.IsEntryMovement(AppIdentifiers.idMovimentsTypeEntryAfterBreak));
            Assert.False(DomainLogicHelper.IsEntryMovement(AppIdentifiers.idMovimentsTypeExitWork));
            Assert.False(DomainLogicHelper.IsEntryMovement(AppIdentifiers.idMovimentsTypeTaskStart));
            // The second argument set to true lets a task start count as an entry, which the call
            // above without it does not.
            Assert.True(DomainLogicHelper.IsEntryMovement(AppIdentifiers.idMovimentsTypeTaskStart, true));
            Assert.True(DomainLogicHelper.IsExitMovement(AppIdentifiers.idMovimentsTypeExitForBreak.ToString()));
            // An id string that does not parse as a Guid gives false instead of throwing.
            Assert.False(DomainLogicHelper.IsExitMovement("not a guid"));
            Assert.True(DomainLogicHelper.IsTaskMovement(AppIdentifiers.idMovimentsTypeEntryAfterExteriorWork));
        }

        [Fact]
        public void SystemFaults_HoursBalanceOnlyWithPackageHours()
        {
            Assert.True(DomainLogicHelper.IsSystemFault(AppIdentifiers.idReasonsLate));
            Assert.False(DomainLogicHelper.IsSystemFault(AppIdentifiers.idReasonsHoursBalance));
            // With the second argument true the hours-balance reason does count, here passed as a
            // string.
            Assert.True(DomainLogicHelper.IsSystemFault(AppIdentifiers.idReasonsHoursBalance.ToString(), true));
            // A freshly generated Guid matches none of the reason ids, so it is not a system
            // fault.
            Assert.False(DomainLogicHelper.IsSystemFault(Guid.NewGuid()));
        }

        [Fact]
        public void BusinessDaysUntil_SkipsWeekendsAndHolidays()
        {
            // Monday 2026-12-07 to Sunday 2026-12-20: ten working days, one holiday (Tuesday 8th).
            var days = BusinessCalendarHelper.BusinessDaysUntil(new DateTime(2026, 12, 7), new DateTime(2026, 12, 20),
                new[] { new DateTime(2026, 12, 8), new DateTime(2027, 1, 1) });
            // The ten weekdays of the two weeks minus the holiday on the 8th give 9; 1 January
            // lies outside the range and changes nothing.
            Assert.Equal(9, days);
            // 12 and 13 December 2026 are a Saturday and a Sunday, so no business day is counted.
            Assert.Equal(0, BusinessCalendarHelper.BusinessDaysUntil(new DateTime(2026, 12, 12), new DateTime(2026, 12, 13), new DateTime[0]));
            // An end date before the start throws ArgumentException rather than giving a negative
            // count.
            Assert.Throws<ArgumentException>(() => BusinessCalendarHelper.BusinessDaysUntil(new DateTime(2026, 12, 8), new DateTime(2026, 12, 7), new DateTime[0]));
        }

        [Fact]
        public void RoundTimeSpan_RoundsUpFromHalfABlock()
        {
            // blocks of 15 minutes: 7 over the hour is under half a block and goes down, 8 goes up
            Assert.Equal(TimeSpan.FromMinutes(60), track.domain.Helpers.Conversions.RoundTimeSpan(TimeSpan.FromMinutes(67), 15, true));
            Assert.Equal(TimeSpan.FromMinutes(75), track.domain.Helpers.Conversions.RoundTimeSpan(TimeSpan.FromMinutes(68), 15, true));
        }
    }
}
