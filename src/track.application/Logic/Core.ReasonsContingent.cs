/*
 * Validates an absence request against its reason's duration limits, the employee's vacation
 * balance and the contingents linked to the reason, and records the days or hours it uses. It also
 * computes a task production index, stores approval progress, logs approval and deletion of
 * requests, and converts string ids to Guids for the alert and mailbox methods. All of this shares
 * the `_logic` object for data access, parameters and the current employee.
 * `CheckReasonsContingent` must see a day count and an hour total before it checks contingents.
 * The approval and tracking methods keep approver ids as `;`-separated text lists, and the level
 * and count settings decide how each action changes those lists.
 */
namespace track.application.Logic
{
    using track.domain.Entities;
    using track.domain.Helpers;
    using track.infrastructure.logging;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net.Mail;
    using track.domain.Constants;
    using track.resources.Resources.Localization;
    using System.Data;
    using Newtonsoft.Json;
    using track.application.ViewModels;
    using track.application.Models;
    using track.application.Enums;
    using track.application.Interfaces;
    public partial class Core
    {
        /// <summary>
        /// Returns "" when the request passes, when the reason id is unknown, or when an exception
        /// is caught. Otherwise it returns a localized message followed by the employee number and
        /// "!". The checks run in order (vacation balance, min/max days, contingent balance), and
        /// the first failure returns at once. When the reason needs a contingent, a passing request
        /// also writes the new used amount into one employee contingent value, so this is not a
        /// read-only check.
        /// </summary>
        public string CheckReasonsContingent(string idEmployee, string emplNumber, string idReasons, DateTime startDate, DateTime endDate, bool diasSeguidos = false, bool insert = true, bool reasonChanged = false, string idAbsences = "")
        {
            string strMessage = "";
            try
            {
                // Verifica reasons max min
                var reason = _logic.AuxiliarTables.Reasons.Where(x => x.IdReasons == Guid.Parse(idReasons)).FirstOrDefault();
                // If no reason matches, all checks are skipped and the method returns "". If
                // idReasons is not a Guid, Guid.Parse throws, the catch block logs it and the
                // method also returns "".
                if (reason != null)
                {
                    int minDuration = reason.MinDuration;
                    int maxDuration = reason.MaxDuration;
                    // These reason flags are stored as integers, and only the value 1 counts as
                    // enabled.
                    bool adjustFixedPeriod = reason.AdjustFixedPeriod == 1;
                    int separateFixedPeriod = reason.SeparateFixedPeriod;
                    bool discountFromVacations = reason.DiscountFromVacations == 1;
                    bool needContingent = reason.NeedContingent == 1;
                    int totalDaysAbsence = 0;
                    var diffTs = endDate - startDate;
                    // The vacation day count is the whole days in the span, plus one when the
                    // leftover hour part is 7 or more. For example, 09:00 Monday to 18:00
                    // Wednesday is 2 days 9 hours, which counts as 3. A single day from 09:00 to
                    // 17:00 is 0 days 8 hours, which counts as 1.
                    int totalDaysAbsenceForVacations = diffTs.Days;
                    if (diffTs.Hours >= 7)
                        totalDaysAbsenceForVacations++;
                    // The vacation balance is only checked when inserting, so editing an existing
                    // absence never fails on vacation days.
                    if (discountFromVacations && insert)
                    {
                        // Verificar saldos de ferias
                        var listVrs = _logic.CrudService.GetByFilters<VacationResumeDto>(
                            new[]
                            {
                                CrudFilter.Equal("IdEmployee", Guid.Parse(idEmployee)),
                                CrudFilter.Equal("Year", startDate.Year)
                            },
                            new[] { CrudOrderBy.Ascending("Year") }).ToList();
                        // If the year has no vacation summary row yet, CalcVacationsResume builds
                        // it and the query runs again. If it is still empty, the vacation check is
                        // skipped.
                        if (listVrs.Count == 0)
                        {
                            CalcVacationsResume(idEmployee, startDate.Year);
                            listVrs = _logic.CrudService.GetByFilters<VacationResumeDto>(
                                new[]
                                {
                                    CrudFilter.Equal("IdEmployee", Guid.Parse(idEmployee)),
                                    CrudFilter.Equal("Year", startDate.Year)
                                },
                                new[] { CrudOrderBy.Ascending("Year") }).ToList();
                        }
                        var vr = listVrs.FirstOrDefault();
                        if (vr != null)
                        {
                            double vacTotal = vr.Total;
                            double vacOlder = vr.Older;
                            // Older (carried-over) days count toward the balance only once they
                            // are approved.
                            if (!vr.OlderApproved) vacOlder = 0;
                            double vacUsed = vr.Used;
                            // Example: total 22, approved older 3 and used 20 gives a balance of
                            // 5, so a request counted as 6 days is rejected.
                            var vacBalance = (vacTotal + vacOlder) - vacUsed;
                            if (totalDaysAbsenceForVacations > vacBalance)
                            {
                                strMessage = Resx.CannotSelectMoreDaysThanTheDaysYouHaveAvailable + " " + emplNumber + "!";
                                return strMessage;
                            }
                        }
                    }
                    var totalHoursAbsence = (double)0;
                    var loopDate = startDate;
                    var sevenHours = new TimeSpan(7, 0, 0);
                    // Walks one calendar day at a time. loopDate keeps startDate's time of day, so
                    // a day is included only while that time is not after endDate. For example,
                    // 09:00 Monday to 08:00 Wednesday covers Monday and Tuesday only.
                    while (loopDate <= endDate)
                    {
                        var schedule = GetScheduleFromDate(idEmployee, loopDate);
                        // With diasSeguidos, every calendar day counts, even without a schedule or
                        // on a holiday. Without it, unscheduled days are only logged and holidays
                        // are skipped.
                        if (schedule.EmployeeHasSchedule || diasSeguidos)
                        {

                            //check if is holiday
                            if (VerifyHolidays(loopDate, idEmployee) && !diasSeguidos)
                            {
                                loopDate = loopDate.AddDays(1);
                                continue;
                            }

                            // totalDaysAbsence is the day count used later for the min/max limits
                            // and for day-based contingents.
                            totalDaysAbsence++;

                            // The range is reset to the full request on every day, so clamping on
                            // one day never carries over to the next.
                            var startAbsence = startDate;
                            var stopAbsence = endDate;
                            //se deve usar o horário fixo, ajustar as datas inicio e final em caso de diferença com o fixo

                            if (adjustFixedPeriod)
                            {
                                // With both fixed periods, the range is clamped from the start of
                                // the first to the end of the second. With only one, it is clamped
                                // to that period's own start and stop. With neither, the range
                                // stays unchanged.
                                if (schedule.Fixed1 && schedule.Fixed2)
                                {
                                    if (startAbsence < schedule.FixedStart1Date)
                                        startAbsence = schedule.FixedStart1Date;

                                    if (stopAbsence > schedule.FixedStop2Date)
                                        stopAbsence = schedule.FixedStop2Date;
                                }
                                else if (schedule.Fixed1)
                                {
                                    if (startAbsence < schedule.FixedStart1Date)
                                        startAbsence = schedule.FixedStart1Date;

                                    if (stopAbsence > schedule.FixedStop1Date)
                                        stopAbsence = schedule.FixedStop1Date;
                                }
                                else if (schedule.Fixed2)
                                {
                                    if (startAbsence < schedule.FixedStart2Date)
                                        startAbsence = schedule.FixedStart2Date;

                                    if (stopAbsence > schedule.FixedStop2Date)
                                        stopAbsence = schedule.FixedStop2Date;

                                }
                            }

                            var periodAbsence = new TimeSpan(0, 0, 0, 0);
                            // A request counted as more than one day always uses the
                            // schedule-based calculation. A single-day request under diasSeguidos
                            // is charged a flat 7 hours instead.
                            if(totalDaysAbsenceForVacations > 1)
                            {
                                periodAbsence = CalculateAbsenceTime(schedule, loopDate, startAbsence, stopAbsence, TimeSpan.FromSeconds(0));
                            } else
                            {
                                if (diasSeguidos)
                                {
                                    periodAbsence = sevenHours;
                                } else
                                {
                                    periodAbsence = CalculateAbsenceTime(schedule, loopDate, startAbsence, stopAbsence, TimeSpan.FromSeconds(0));
                                }
                            }
                            var days = periodAbsence.Days;                                
                            // Whole days are removed so each day adds only the sub-day part of the
                            // span. For example, a result of 1 day 3 hours adds 3 hours.
                            if(days >= 1)
                            {
                                periodAbsence = periodAbsence.Subtract(new TimeSpan(days, 0, 0, 0));
                            }
          
                            totalHoursAbsence += periodAbsence.TotalHours;
                        }
                        else
                        {
                            AppLog.Log.Debug((_logic.UseCloud ? _logic.ClientId + " " : "") + "Does not have schedule and not diasSeguidos");
                        }

                        loopDate = loopDate.AddDays(1);
                    }

                    // Hours are rounded to two decimals before they are compared with hour-based
                    // contingent balances.
                    totalHoursAbsence = Math.Round(totalHoursAbsence, 2);

                    //  Verifica mínimo e máximo de dias de uso da reason
                    if (minDuration != 0 && totalDaysAbsence < minDuration)
                    {
                        strMessage = Resx.NotHaveTheMinimumNumberOfDaysSelectedToUseThisAbsence + " " + emplNumber + "!";
                        return strMessage;
                    }
                    if (maxDuration != 0 && totalDaysAbsence > maxDuration)
                    {
                        strMessage = Resx.HaveSelectedMoreDaysThanAllowedToBeAbleToUseThisAbsenceReason + " " + emplNumber + "!";
                        return strMessage;
                    }

                    //  Verifica contingentes
                    if (needContingent)
                    {
                        // A new absence, or an edit that changes the reason, charges the full
                        // amount. An edit that keeps the reason goes to the else branch, which
                        // charges only the extra hours.
                        if (insert || (!insert && reasonChanged))
                        {
                            var employee = _logic.CrudService.Get<EmployeeDto>(Guid.Parse(idEmployee));
                            // The employee's contingents are recalculated for the start date
                            // before their values are read, so the balances below are current.
                            CalcEmployeeContingent(employee, null, startDate);
                            var checkContingent = false;
                            var checkChange = false;
                            var listContinggentEmployee = _logic.EmployeeRepository.GetEmployeeContingentValuesByDate(Guid.Parse(idEmployee), startDate);
                            var listReasonContingent = _logic.CrudService.GetByColumn<ReasonContingentDto>(Guid.Parse(idReasons), "IdReasons");
                            // Each contingent linked to the reason is tried in turn. The first
                            // employee contingent value with enough room is charged, and the
                            // search stops there.
                            foreach (var reasonContingent in listReasonContingent)
                            {
                                var filter = listContinggentEmployee.Where(x => x.IdContingent == reasonContingent.IdContingent).ToList();
                                // Finding any linked contingent the employee holds is enough to
                                // avoid the "no quota" message, even if none has room.
                                if (filter.Count > 0)
                                {
                                    checkContingent = true;
                                    foreach (var cv in filter)
                                    {
                                        // For a day-based contingent (DaysOrHours == 1), balance
                                        // and used are truncated to integers. For example, balance
                                        // 10 and used 7.5 become 10 and 7, so a 3-day request fits
                                        // (3 + 7 ≤ 10) and used becomes 10.
                                        if (cv.DaysOrHours == 1)
                                        {
                                            var balance = (int)cv.BalanceDays;
                                            var used = (int)cv.UsedDays;
                                            if (totalDaysAbsence + used <= balance)
                                            {
                                                var ecv = _logic.CrudService.Get<EmployeeContingentValueDto>(cv.IdEmployeesContingentValues);
                                                if (ecv != null)
                                                {
                                                    // The same new total is written to both UsedDays and
                                                    // UsedHours.
                                                    ecv.UsedDays = (float)(totalDaysAbsence + used);
                                                    ecv.UsedHours = (float)(totalDaysAbsence + used);
                                                    _logic.CrudService.Update(ecv);
                                                }
                                                // The match counts as charged even if the value
                                                // record could not be reloaded and so was not
                                                // updated.
                                                checkChange = true;
                                                break;
                                            }
                                        }
                                        else
                                        {
                                            // An hour-based contingent compares the rounded hour
                                            // total with BalanceHours. For example, balance 40,
                                            // used 32.5 and a 7.5-hour request gives exactly 40,
                                            // which passes.
                                            double balance = cv.BalanceHours;
                                            double used = cv.UsedHours;
                                            if (totalHoursAbsence + used <= balance)
                                            {
                                                var ecv = _logic.CrudService.Get<EmployeeContingentValueDto>(cv.IdEmployeesContingentValues);
                                                if (ecv != null)
                                                {
                                                    ecv.UsedHours = (float)(totalHoursAbsence + used);
                                                    ecv.UsedDays = (float)(totalHoursAbsence + used);
                                                    _logic.CrudService.Update(ecv);
                                                }
                                                checkChange = true;
                                                break;
                                            }
                                        }
                                    }

                                    // This stops the outer loop too, so at most one contingent
                                    // value is charged per call.
                                    if (checkChange)
                                    {
                                        break;
                                    }
                                }
                            }

                            // The employee has none of the contingents linked to this reason.
                            if (!checkContingent)
                            {
                                strMessage = Resx.DoesNotHaveNecessaryQuotaToUseAbsence + " " + emplNumber + "!";
                                return strMessage;
                            }
                            // Linked contingents exist, but none had room for the request.
                            if (!checkChange)
                            {
                                strMessage = Resx.TheEmployeeHasNoBalanceToUseThisAbsence + " " + emplNumber + "!";
                                return strMessage;
                            }
                        }
                        else
                        {
                            // Only runs for a real absence id: not empty, not "-1", and a valid
                            // Guid. Otherwise the edit passes without touching balances.
                            if (!string.IsNullOrEmpty(idAbsences) && idAbsences != "-1" && Guid.TryParse(idAbsences, out Guid idAbs))
                            {
                                var absence = _logic.CrudService.Get<AbsenceDto>(idAbs);
                                if (absence != null)
                                {
                                    var employee = _logic.CrudService.Get<EmployeeDto>(Guid.Parse(idEmployee));
                                    CalcEmployeeContingent(employee, null, startDate);
                                    // The stored absence length becomes decimal hours. For
                                    // example, 7 hours 30 minutes is 7.5.
                                    double absenceHours = new TimeSpan(absence.Hours, absence.Minutes, 0).TotalHours;
                                    // Only an edit that lengthens the absence charges anything.
                                    // Equal or shorter durations pass without changes.
                                    if (totalHoursAbsence > absenceHours)
                                    {
                                        // Example: stored 7.5 hours and a new total of 10 charge
                                        // 2.5 extra hours on top of the current used hours.
                                        double totalToAdd = totalHoursAbsence - absenceHours;
                                        bool checkCV = false;
                                        var listContinggentEmployee = _logic.EmployeeRepository.GetEmployeeContingentValuesByDate(Guid.Parse(idEmployee), startDate);
                                        var listRC = _logic.CrudService.GetByColumn<ReasonContingentDto>(Guid.Parse(idReasons), "IdReasons");
                                        foreach (var reasonContingent in listRC)
                                        {
                                            var filter = listContinggentEmployee.Where(x => x.IdContingent == reasonContingent.IdContingent).ToList();
                                            if (filter.Count > 0)
                                            {
                                                foreach (var cv in filter)
                                                {
                                                    // A day-based contingent value is accepted here as
                                                    // it is, and no balance is changed.
                                                    if (cv.DaysOrHours == 1)
                                                    {
                                                        checkCV = true;
                                                        break;
                                                    }
                                                    else
                                                    {
                                                        double balance = cv.BalanceHours;
                                                        double used = cv.UsedHours;
                                                        if (totalToAdd + used <= balance)
                                                        {
                                                            var ecv = _logic.CrudService.Get<EmployeeContingentValueDto>(cv.IdEmployeesContingentValues);
                                                            if (ecv != null)
                                                            {
                                                                ecv.UsedHours = (float)(totalToAdd + used);
                                                                _logic.CrudService.Update(ecv);
                                                            }
                                                            checkCV = true;
                                                            break;
                                                        }
                                                    }
                                                }
                                                if (checkCV) break;
                                            }
                                        }

                                        // On this path, having no linked contingent and having no
                                        // room both produce the same no-balance message.
                                        if (!checkCV)
                                        {
                                            strMessage = Resx.TheEmployeeHasNoBalanceToUseThisAbsence + " " + emplNumber + "!";
                                            return strMessage;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // After an exception is logged, execution reaches the final return, so the caller
                // gets "" just as for a passing request.
                AppLog.Log.Error("", ex);
            }

            return "";
        }

        /// <summary>
        /// Returns the production index to use for an employee on a task from the given date.
        /// Returns -1 if an exception is caught. The index type picks a fixed value, an average
        /// over recent days, or an average over recent whole months.
        /// </summary>
        public double RecalcTaskManagementProduction(string idEmployees, DateTime startDate, string idTaskManagement, int taskManagementIndexType, double taskManagementIndexValue)
        {
            try
            {
                // A type of -1 means "use the task's own settings". If the task is not found, the
                // type and value both fall back to 0.
                if (taskManagementIndexType == -1)
                {
                    taskManagementIndexType = 0;
                    taskManagementIndexValue = 0;
                    var task = _logic.CrudService.Get<TaskManagementDto>(Guid.Parse(idTaskManagement));
                    if (task != null)
                    {
                        taskManagementIndexType = task.TaskManagementIndexType;
                        taskManagementIndexValue = task.TaskManagementIndexValue;
                    }
                }

                // A per-employee index row for this task overrides both the passed-in values and
                // the task's defaults.
                var etmi = _logic.CrudService
                         .GetByColumns<EmployeeTaskManagementIndexDto>(new Dictionary<string, object>
                         {
                             { "idEmployees", Guid.Parse(idEmployees) },
                             { "idTaskManagement", Guid.Parse(idTaskManagement)}
                         }).FirstOrDefault();
                if (etmi != null)
                {
                    try
                    {
                        taskManagementIndexType = etmi.TaskManagementIndexType;
                        taskManagementIndexValue = etmi.TaskManagementIndexValue;
                    }
                    catch (Exception ex)
                    {
                        AppLog.Log.Error("", ex);
                    }
                }
                //taskManagementIndexType -> 0 - Personalizar; 1 - Ultimos dias; 2 - Ultimos meses
                var value = (double)0;
                switch (taskManagementIndexType)
                {
                    case 0:
                        // Custom type: the configured value is returned as it is.
                        value = taskManagementIndexValue;
                        break;
                    case 1:
                        int quantity = 0;
                        var sum = (double)0;
                        // The window ends at the last second of the day before startDate and
                        // begins at midnight N days before that end. For example, with N = 7 and
                        // startDate on day D, the range runs from midnight of D-8 to 23:59:59 of
                        // D-1.
                        var dtFrom = startDate.Date.AddSeconds(-1).AddDays(-taskManagementIndexValue);
                        var dtTo = startDate.Date.AddSeconds(-1);
                        var lstTMP = _logic.TaskManagementRepository.GetTaskManagementProductionByDateAndEmployee(Guid.Parse(idEmployees), dtFrom.Date, dtTo);
                        if (lstTMP != null && lstTMP.Count > 0)
                        {

                            foreach (var tmp in lstTMP)
                            {
                                quantity++;
                                // A record with no average still counts toward the divisor as 0.
                                sum += tmp.Average ?? 0;
                            }
                        }
                        // With no records, the value stays 0. Otherwise it is the mean rounded to
                        // two decimals.
                        if (quantity > 0)
                        {
                            value = Math.Round(sum / quantity, 2);
                        }
                        break;
                    case 2:
                        {
                            int quantity_2 = 0;
                            var sum_2 = (double)0;
                            DateTime dt = startDate.Date;
                            // The month count is truncated to an integer, and the start is moved
                            // to the first day of its month.
                            dt = dt.AddMonths(-(int)taskManagementIndexValue);
                            dt = new DateTime(dt.Year, dt.Month, 1);
                            var dtFrom2 = dt;
                            // For example, with N = 3 and startDate in month M, the range runs
                            // from the first day of M-3 to the last second of M-1. The current
                            // partial month is left out.
                            var dtTo2 = dt.AddMonths((int)taskManagementIndexValue).AddSeconds(-1);
                            var lstTMP2 = _logic.TaskManagementRepository.GetTaskManagementProductionByDateAndEmployee(Guid.Parse(idEmployees), dtFrom2, dtTo2);
                            if (lstTMP2 != null && lstTMP2.Count > 0)
                            {
                                foreach (var tmp in lstTMP2)
                                {
                                    quantity_2++;
                                    sum_2 += tmp.Average ?? 0;
                                }
                            }
                            if (quantity_2 > 0)
                            {
                                value = Math.Round(sum_2 / quantity_2, 2);
                            }
                            break;
                        }
                }

                // Any type other than 0, 1 or 2 leaves the value at 0.
                return value;

            }
            catch (Exception ex)
            {
                AppLog.Log.Error("", ex);
            }
            return -1;
        }

        public bool CheckApprovedOrNot(string type, string idGeneral, string idEmployeeMakesRequest, string idEmployeeForWichIsRequest, bool automaticApproval, bool insert, bool isToApprove)
        {
            // A "-1" general id is treated as Guid.Empty. The current employee's id is passed as
            // the fallback value for the requester id.
            return CheckApprovedOrNot(type, idGeneral == "-1" ? Guid.Empty : Conversions.GetGuid(idGeneral, Guid.Empty), Conversions.GetGuid(idEmployeeMakesRequest, _logic.EmployeeDetails.IdEmployee), Conversions.GetGuid(idEmployeeForWichIsRequest, Guid.Empty), automaticApproval, insert, isToApprove);
        }

        /// <summary>
        /// Stores one approval row per general id, using the oldest row by creation time. Returns
        /// -2 when the requester already appears in that row's list. Returns 1 in every other case,
        /// including after a logged exception. When a row exists and isToApprove is false, nothing
        /// is changed.
        /// </summary>
        public int AddOrUpdateApprovals(string type, string idGeneral, string idEmployeeMakesRequest, string idEmployeeForWichIsRequest, bool approved, bool isToApprove)
        {

            //toApprove só é verdadeiro, quando o utilizador clica no botão de aprovar. Nesse caso sempre adiciona
            try
            {
                int numberOfApprovals = 0;
                int levelOfApproval = 0;
                string list = "";
                var approvals = _logic.CrudService.GetByColumn<ApprovalDto>(Guid.Parse(idGeneral), "IdGeneral", new[] { CrudOrderBy.Ascending("CreatedAt") }).ToList();
                if (approvals != null && approvals.Count > 0)
                {
                    var approval = approvals.FirstOrDefault();
                    list = approval.IdEmployeesWhoApproved ?? "";
                    numberOfApprovals = approval.NumberOfApprovals;
                    levelOfApproval = approval.LevelOfApproval;
                    // This is a substring check on the `;`-separated id list, so a given requester
                    // can act at most once per item.
                    if (list.Contains(idEmployeeMakesRequest))
                    {
                        return -2;   //se já pode aprovar ou recusar e o user já efectuou uma das ações, não deixa efectuar de novo
                    }
                    if (isToApprove)
                    {
                        // This appends the requester and advances either the level or the approval
                        // count, depending on the parameters.
                        UpdateApproval(ref list, idEmployeeMakesRequest, ref numberOfApprovals, ref levelOfApproval, type, idEmployeeForWichIsRequest, approved, idGeneral);
                        if (approval != null)
                        {
                            approval.IdEmployeesWhoApproved = list;
                            approval.NumberOfApprovals = numberOfApprovals;
                            approval.LevelOfApproval = levelOfApproval;
                            // The row's Approved flag is overwritten with the latest decision.
                            approval.Approved = approved;
                            _logic.CrudService.Update(approval);
                        }
                    }
                }
                else
                {
                    if (isToApprove)
                    {
                        UpdateApproval(ref list, idEmployeeMakesRequest, ref numberOfApprovals, ref levelOfApproval, type, idEmployeeForWichIsRequest, approved, idGeneral);
                    }
                    else
                    {
                        // When a row is created without an approval action (for example, when the
                        // absence is first submitted), level-based absences can still move the
                        // starting level. Here the custom-level step applies, but not the
                        // superior-level step.
                        if (_logic.Parameters.ParametersDto.ApprovalByLevels && type == "absences" && _logic.Parameters.ParametersDto.ApprovalByLevelsAbsences)
                        {
                            AdjustLevelOfApproval(type, idGeneral, ref levelOfApproval, approved);
                        }
                    }

                    var approval = new ApprovalDto
                    {
                        TypeOfApproval = type,
                        IdGeneral = Guid.Parse(idGeneral),
                        IdEmployeesWhoApproved = list,
                        NumberOfApprovals = numberOfApprovals,
                        LevelOfApproval = levelOfApproval,
                        Approved = approved
                    };
                    _logic.CrudService.Add(approval);
                }

            }
            catch (Exception ex)
            {
                AppLog.Log.Error("", ex);
            }

            return 1;
        }

        /// <summary>
        /// Appends the requester to the list with a `;` separator, so "A" plus "B" becomes "A;B".
        /// Then it advances the level when level-based approval applies, or otherwise the count
        /// when counted approvals are on. If neither setting is on, only the list changes.
        /// </summary>
        private void UpdateApproval(ref string listIdEmployees, string idEmployeeMakesRequest, ref int numberOfApprovals, ref int levelOfApproval, string type, string idEmployeeForWichIsRequest, bool approved, string idGeneral)
        {
            if (!string.IsNullOrEmpty(listIdEmployees))
            {
                listIdEmployees += ";";
            }
            listIdEmployees += idEmployeeMakesRequest;

            if (IsApprovalByLevelsRequired(type, false))
            {
                AdjustLevelOfApproval(type, idGeneral, ref levelOfApproval, approved, idEmployeeMakesRequest, idEmployeeForWichIsRequest);
            }
            else if (_logic.Parameters.ParametersDto.RequiredNumberOfApprovals)
            {
                numberOfApprovals++;
            }
        }

        /// <summary>
        /// True when level-based approval is on and the flag for this type is set. Extra hours use
        /// ApprovalExtraHoursRequired for this. It is also true when the caller passes true and
        /// counted approvals are required. UpdateApproval passes false so that it can handle
        /// counting separately.
        /// </summary>
        private bool IsApprovalByLevelsRequired(string type, bool numberOfApprovals)
        {
            return _logic.Parameters.ParametersDto.ApprovalByLevels &&
                   ((type == "vacations" && _logic.Parameters.ParametersDto.ApprovalByLevelsVacations) ||
                    (type == "absences" && _logic.Parameters.ParametersDto.ApprovalByLevelsAbsences) ||
                    (type == "moviments" && _logic.Parameters.ParametersDto.ApprovalByLevelsMoviments) ||
                    (type == "extraHours" && _logic.Parameters.ParametersDto.ApprovalExtraHoursRequired))
                || (numberOfApprovals && _logic.Parameters.ParametersDto.RequiredNumberOfApprovals);
        }

        /// <summary>
        /// Takes two steps. First it raises the level to the requesting superior's level for the
        /// target employee, only upward and at the first matching superior row. Then, for absences
        /// that are not approved, it skips levels the reason does not use.
        /// </summary>
        private void AdjustLevelOfApproval(string type, string idGeneral, ref int levelOfApproval, bool approved, string idEmployeeMakesRequest = null, string idEmployeeForWichIsRequest = null)
        {
            if (!string.IsNullOrEmpty(idEmployeeMakesRequest) && !string.IsNullOrEmpty(idEmployeeForWichIsRequest))
            {
                var lstEmployeesSuperiors = _logic.CrudService.GetByColumn<EmployeeSuperiorDto>(Guid.Parse(idEmployeeForWichIsRequest), "IdEmployees");
                foreach (var empSup in lstEmployeesSuperiors)
                {
                    // The superior id is compared as text against the requester id string.
                    if (empSup.IdEmployeesSuperior.ToString() == idEmployeeMakesRequest && levelOfApproval < empSup.Level)
                    {
                        levelOfApproval = empSup.Level;
                        break;
                    }
                }
            }

            // This step runs only for a real absence id ("-1" is excluded) and only when approved
            // is false.
            if (type == "absences" && idGeneral != "-1" && !approved)
            {
                var absence = _logic.CrudService.Get<AbsenceDto>(Guid.Parse(idGeneral));
                if (absence != null)
                {
                    var reason = _logic.CrudService.Get<ReasonDto>(absence.Reason);
                    if (reason != null)
                    {
                        if (!reason.AllSuperiorLevels)
                        {
                            string customApplevels = reason.CustomApprovalLevels;

                            // The level moves up until the next level number appears in the
                            // reason's CustomApprovalLevels text (matched as a substring),
                            // stopping at 20. For example, with "1;3", a level of 1 moves to 2 and
                            // stops, because "3" is present.
                            while (!customApplevels.Contains((levelOfApproval + 1).ToString()) && levelOfApproval < 20)
                            {
                                levelOfApproval++;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Records who approved or deleted a request in its tracking row. The acting employee
        /// defaults to the current user. If no tracking row exists for the general id, one is
        /// created first and then marked. Exceptions are logged and swallowed.
        /// </summary>
        public void CheckTrackingRequests(string idGeneral, string type, string idEmployee, bool approved, bool delete, String idEmployeeApproveReject = "")
        {
            try
            {
                // Leaving the approver empty falls back to the current employee's id.
                idEmployeeApproveReject = string.IsNullOrEmpty(idEmployeeApproveReject) ? _logic.EmployeeDetails.Employee.IdEmployees.ToString() : idEmployeeApproveReject;
                var trackingRequest = _logic.CrudService.GetByColumn<TrackingRequestDto>(Conversions.GetGuid(idGeneral), "IdGeneral")?.FirstOrDefault();
                if (trackingRequest != null)
                {
                    var idTrackingRequests = trackingRequest.IdTrackingRequests.ToString();
                    var listEmployeesApproved = trackingRequest.IdEmployeesApprovedRejected ?? "";
                    var listEmployeesDeleted = trackingRequest.IdEmployeesDeleted ?? "";
                    // A call that neither approves nor deletes leaves an existing row untouched.
                    if (approved || delete)
                    {
                        UpdateApprovalAndDeletion(type, approved, delete, idEmployeeApproveReject, idTrackingRequests, ref listEmployeesApproved, ref listEmployeesDeleted);
                    }
                }
                else
                {
                    // The new row records idEmployee as the requester and the acting employee as
                    // the one who made the request.
                    var idTrackingRequests = AddTrackingRequest(type, idGeneral, idEmployee, idEmployeeApproveReject);
                    HandleNewTrackingRequest(idTrackingRequests, approved, delete, idEmployeeApproveReject);
                }
            }
            catch (Exception ex)
            {
                AppLog.Log.Error("", ex);
            }
        }

        /// <summary>
        /// When level-based or counted approval applies, each different employee is appended once
        /// to the approved or deleted list. Otherwise only the first action is recorded, and later
        /// ones are ignored.
        /// </summary>
        private void UpdateApprovalAndDeletion(string type, bool approved, bool delete, String idEmployeeApproveReject, string idTrackingRequests, ref string listEmployeesApproved, ref string listEmployeesDeleted)
        {
            if (IsApprovalByLevelsRequired(type, true))
            {
                if (approved && !listEmployeesApproved.Contains(idEmployeeApproveReject))
                {
                    UpdateListAndDb(ref listEmployeesApproved, idEmployeeApproveReject, idTrackingRequests, approved, true);
                }
                if (delete && !listEmployeesDeleted.Contains(idEmployeeApproveReject))
                {
                    UpdateListAndDb(ref listEmployeesDeleted, idEmployeeApproveReject, idTrackingRequests, delete, false);
                }
            }
            else
            {
                if (approved && string.IsNullOrEmpty(listEmployeesApproved))
                {
                    UpdateListAndDb(ref listEmployeesApproved, idEmployeeApproveReject, idTrackingRequests, approved, true);
                }
                if (delete && string.IsNullOrEmpty(listEmployeesDeleted))
                {
                    UpdateListAndDb(ref listEmployeesDeleted, idEmployeeApproveReject, idTrackingRequests, delete, false);
                }
            }
        }

        /// <summary>
        /// Returns the new row's id as text when Add reports success, and "" otherwise. An empty id
        /// makes the later Guid.Parse throw, and CheckTrackingRequests catches and logs that.
        /// </summary>
        private string AddTrackingRequest(string typeOfTracking, string idGeneral, string idEmployeesRequest, string idEmployeesWhoMadeTheRequest)
        {
            var trackingRequest = new TrackingRequestDto
            {
                TypeOfTracking = typeOfTracking ?? "",
                IdGeneral = Conversions.GetGuid(idGeneral),
                IdEmployeesRequest = Conversions.GetGuid(idEmployeesRequest),
                IdEmployeesWhoMadeTheRequest = Conversions.GetGuid(idEmployeesWhoMadeTheRequest),
                DateRequest = DateTime.Now
            };
            return _logic.CrudService.Add(trackingRequest) ? trackingRequest.IdTrackingRequests.ToString() : "";
        }

        /// <summary>
        /// Null values are stored as "". Each call also stamps the current local time.
        /// </summary>
        private void UpdateTrackingRequestApproved(string idTrackingRequests, string approvedRejected, string idEmployeesApprovedRejected)
        {
            var tr = _logic.CrudService.Get<TrackingRequestDto>(Guid.Parse(idTrackingRequests));
            if (tr != null)
            {
                tr.ApprovedRejected = approvedRejected ?? "";
                tr.IdEmployeesApprovedRejected = idEmployeesApprovedRejected ?? "";
                tr.DateApprovedRejected = DateTime.Now;
                _logic.CrudService.Update(tr);
            }
        }

        private void UpdateTrackingRequestDeleted(string idTrackingRequests, string deleted, string idEmployeesDeleted)
        {
            var tr = _logic.CrudService.Get<TrackingRequestDto>(Guid.Parse(idTrackingRequests));
            if (tr != null)
            {
                tr.Deleted = deleted ?? "";
                tr.IdEmployeesDeleted = idEmployeesDeleted ?? "";
                tr.DateDeleted = DateTime.Now;
                _logic.CrudService.Update(tr);
            }
        }

        /// <summary>
        /// Marks a newly created tracking row. A delete writes "false" to the approved field and
        /// "true" to the deleted field, so if both flags are set, the delete's values are the ones
        /// left standing.
        /// </summary>
        private void HandleNewTrackingRequest(string idTrackingRequests, bool approved, bool delete, string idEmployeeApproveReject)
        {
            if (approved)
            {
                UpdateTrackingRequestApproved(idTrackingRequests, "true", idEmployeeApproveReject);
            }
            if (delete)
            {
                UpdateTrackingRequestApproved(idTrackingRequests, "false", idEmployeeApproveReject);
                UpdateTrackingRequestDeleted(idTrackingRequests, "true", idEmployeeApproveReject);
            }
        }

        /// <summary>
        /// Appends the employee to the list with a `;` separator and writes the whole list to the
        /// row. status.ToString() writes "True" or "False" with a capital letter, unlike the
        /// lowercase text used in HandleNewTrackingRequest.
        /// </summary>
        private void UpdateListAndDb(ref string list, string idEmployeeApproveReject, string idTrackingRequests, bool status, bool isApproval)
        {
            if (!string.IsNullOrEmpty(list))
            {
                list += ";";
            }
            list += idEmployeeApproveReject;

            if (isApproval)
            {
                UpdateTrackingRequestApproved(idTrackingRequests, status.ToString(), list);
            }
            else
            {
                UpdateTrackingRequestDeleted(idTrackingRequests, status.ToString(), list);
            }
        }

        public void MailBox(string idEmployee, string idAlertsType, DateTime occurrenceDate, string strApprovedDeleted)
        {
            // Converts both string ids to Guids and forwards the call to the Guid overload.
            MailBox(Conversions.GetGuid(idEmployee), Conversions.GetGuid(idAlertsType), occurrenceDate, strApprovedDeleted);
        }
        public void needToSendAlert(string idEmployee, Guid idAlertsType, DateTime occurrenceDate,
            string movimentFailure, string alertLimit, string hoursTotal,
            string daysTotal, string documentType,
            string idGeneral, string strApprovedDeleted, string urlPath, string listOfDates, string timetrackPortalURL, string absencesVacationsMovements = "", string reasonName = "", int expenseLevel = -1)
        {
            // Only the employee and general ids are converted from strings. The alert type is
            // already a Guid, and every other argument is passed through unchanged.
            NeedToSendAlert(Conversions.GetGuid(idEmployee),
                idAlertsType,
                occurrenceDate,
                movimentFailure,
                alertLimit,
                hoursTotal,
                daysTotal,
                documentType,
                Conversions.GetGuid(idGeneral), strApprovedDeleted, urlPath, listOfDates, timetrackPortalURL, absencesVacationsMovements, reasonName, expenseLevel);
        }

        public void needToSendAlert(string idEmployee, string idAlertsType, DateTime occurrenceDate,
            string movimentFailure, string alertLimit, string hoursTotal,
            string daysTotal, string documentType,
            string idGeneral, string strApprovedDeleted, string urlPath, string listOfDates, string timetrackPortalURL, string absencesVacationsMovements = "", string reasonName = "", int expenseLevel = -1)
        {
            // Same as the overload above, except that the alert type id is also converted from a
            // string.
            NeedToSendAlert(Conversions.GetGuid(idEmployee),
                Conversions.GetGuid(idAlertsType),
                occurrenceDate,
                movimentFailure,
                alertLimit,
                hoursTotal,
                daysTotal,
                documentType,
                Conversions.GetGuid(idGeneral), strApprovedDeleted, urlPath, listOfDates, timetrackPortalURL, absencesVacationsMovements, reasonName, expenseLevel);
        }
    }
}
