/*
 * Builds per-employee export rows for an external payroll system from time-tracking data and
 * writes each kind of row to a fixed-layout text file. The data covers punch movements, extra
 * hours, absences and vacations, profile periods, schedule changes, employee numbers and night
 * work. Each get method takes the employee id as a string, queries through the shared logic
 * context, and returns rows whose fields are all strings, with dates already formatted. The
 * matching generateFile method takes that list, re-parses the date strings and joins the fields
 * with no separator, one line per row. A caller therefore runs a get method first and passes its
 * result to the generator of the same row type.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using track.application.Dtos.Aggregates;
using track.application.Dtos.Helpers;
using track.application.Helpers;
using track.application.Interfaces;
using track.application.Models;
using track.application.ViewModels;
using track.application.ViewModels.SapViewModel;
using track.domain;
using track.domain.Entities;
using track.domain.Helpers;
using track.infrastructure.logging;

namespace track.application.Logic.ImportExport
{
    public partial class SAP
    {
        /// <summary>
        /// The only state the class holds. Every repository, CRUD, auxiliary-table and parameter
        /// lookup below goes through this context.
        /// </summary>
        private readonly ILogicContext _logic;
        public SAP(ILogicContext logic)
        {
            _logic = logic;
        }

        /// <summary>
        /// Guid.Parse throws FormatException on a malformed id, so callers must pass a valid GUID
        /// string. Rows come back in the order the repository returns them, one per movement found
        /// in the date range.
        /// </summary>
        public List<SapMovement> getMoviments(string idEmployee, DateTime startDate, DateTime endDate)
        {
            List<SapMovement> returnData = new List<SapMovement>();
            var queryMoviments = _logic.MovementRepository.GetAggregateList(
                new MovementAggregateFilter()
                {
                    EmployeeIds = new List<Guid>() { Guid.Parse(idEmployee) },
                    StartDate = startDate,
                    EndDate = endDate
                }
                );

            foreach (var movement in queryMoviments)
            {
                SapMovement sapMovement = new SapMovement();
                // The type is compared as a string. Entries map to P10 and exits to P20, and any
                // type that is neither also falls back to P10.
                string movementType = movement.Movement.MovimentType.ToString();
                if (DomainLogicHelper.IsEntryMovement(movementType))
                {
                    sapMovement.MovimentTypeSAP = "P10";
                }
                else if (DomainLogicHelper.IsExitMovement(movementType))
                {
                    sapMovement.MovimentTypeSAP = "P20";
                }
                else
                {
                    sapMovement.MovimentTypeSAP = "P10";
                }

                // A missing device yields "", which the padding turns into "0000". Device number 7
                // becomes "0007", and 12345 is cut to its first four characters, "1234", so
                // CodeSAP is always exactly four characters.
                var codsap = movement.Device?.Number.ToString() ?? "";
                while (codsap.Length < 4)
                {
                    codsap = "0" + codsap;
                }
                if (codsap.Length > 4)
                {
                    codsap = codsap.Substring(0, 4);
                }

                sapMovement.CodeSAP = codsap;
                // A missing employee gives an empty number rather than null. generateFileMoviments
                // relies on this, because it skips rows whose number is empty.
                sapMovement.RhEmployeeNumber = movement.Employee?.RhEmployeeNumber ?? "";

                // Fixed pattern so the generator's DateTime.TryParse can read it back into a full
                // timestamp.
                sapMovement.Date = movement.Movement.Date.ToString("yyyy-MM-dd HH:mm:ss");

                returnData.Add(sapMovement);
            }

            return returnData;
        }

        /// <summary>
        /// Same mapping as getMoviments. The filter sets only CreatedAtStart, with no end bound and
        /// no movement-date range, so rows are selected by when they were recorded rather than by
        /// punch time.
        /// </summary>
        public List<SapMovement> getMovimentsByCreatedDate(string idEmployee, DateTime date)
        {
            List<SapMovement> returnData = new List<SapMovement>();
            var queryMoviments = _logic.MovementRepository.GetAggregateList(
                new MovementAggregateFilter()
                {
                    EmployeeIds = new List<Guid>() { Guid.Parse(idEmployee) },
                    CreatedAtStart = date
                });

            foreach (var movement in queryMoviments)
            {
                SapMovement sapMovement = new SapMovement();
                string movementType = movement.Movement.MovimentType.ToString();
                if (DomainLogicHelper.IsEntryMovement(movementType))
                {
                    sapMovement.MovimentTypeSAP = "P10";
                }
                else if (DomainLogicHelper.IsExitMovement(movementType))
                {
                    sapMovement.MovimentTypeSAP = "P20";
                }
                else
                {
                    sapMovement.MovimentTypeSAP = "P10";
                }
                var codsap = movement.Device?.Number.ToString() ?? "";
                while (codsap.Length < 4)
                {
                    codsap = "0" + codsap;
                }
                if (codsap.Length > 4)
                {
                    codsap = codsap.Substring(0, 4);
                }

                sapMovement.CodeSAP = codsap;
                sapMovement.RhEmployeeNumber = movement.Employee?.RhEmployeeNumber ?? "";
                sapMovement.Date = movement.Movement.Date.ToString("yyyy-MM-dd HH:mm:ss");

                returnData.Add(sapMovement);
            }

            return returnData;
        }

        /// <summary>
        /// Unlike the other two movement readers, every row gets P10 here. The raw movement type
        /// string is kept in MovimentType, so a caller can still tell entries from exits.
        /// </summary>
        public List<SapMovement> getMovimentsAll(string idEmployee, DateTime startDate, DateTime endDate)
        {
            List<SapMovement> returnData = new List<SapMovement>();
            var queryMoviments = _logic.MovementRepository.GetAggregateList(
                new MovementAggregateFilter()
                {
                    EmployeeIds = new List<Guid>() { Guid.Parse(idEmployee) },
                    StartDate = startDate,
                    EndDate = endDate
                });

            foreach (var movement in queryMoviments)
            {
                SapMovement sapMovement = new SapMovement();

                sapMovement.MovimentTypeSAP = "P10";

                var codsap = movement.Device?.Number.ToString() ?? "";
                while (codsap.Length < 4)
                {
                    codsap = "0" + codsap;
                }
                if (codsap.Length > 4)
                {
                    codsap = codsap.Substring(0, 4);
                }

                sapMovement.CodeSAP = codsap;
                sapMovement.MovimentType = movement.Movement.MovimentType.ToString();
                sapMovement.RhEmployeeNumber = movement.Employee?.RhEmployeeNumber ?? "";
                sapMovement.Date = movement.Movement.Date.ToString("yyyy-MM-dd HH:mm:ss");

                returnData.Add(sapMovement);
            }

            return returnData;
        }

        /// <summary>
        /// Each line is the employee number, a 12-digit yyyyMMddHHmm timestamp, the three-character
        /// type code and the four-character device code. For example, number "123", P10 and device
        /// "0007" give "123" followed by the timestamp, then "P100007". File.CreateText overwrites
        /// an existing file.
        /// </summary>
        public void generateFileMoviments(string fileName, List<SapMovement> data)
        {
            StreamWriter file = File.CreateText(fileName);
            foreach (var movement in data)
            {
                // RhEmployeeNumber must be non-null. The get methods supply "" for unknown
                // employees, and those rows are left out of the file entirely.
                if (movement.RhEmployeeNumber.Length >= 1)
                {
                    string writeline = "";
                    writeline += movement.RhEmployeeNumber;

                    DateTime date;
                    // TryParse uses the current culture. If it fails, the raw Date text is written
                    // unchanged, so that field's width then follows the text instead of the 12
                    // digits.
                    if (DateTime.TryParse(movement.Date, out date))
                    {
                        writeline += date.ToString("yyyyMMddHHmm");
                    }
                    else
                    {
                        writeline += movement.Date;
                    }

                    writeline += movement.MovimentTypeSAP;
                    writeline += movement.CodeSAP;

                    file.WriteLine(writeline);
                }
            }

            // Close flushes the buffered lines, so the file is only complete on disk once this
            // runs.
            if (file != null)
            {
                file.Close();
            }
        }

        /// <summary>
        /// An unparsable id or an unknown employee returns an empty list, not an exception. Extra
        /// hours are fetched in ascending date order, so output rows keep that order.
        /// </summary>
        public List<SapExtraHour> getExtraHours(string idEmployee, DateTime startDate, DateTime endDate)
        {
            List<SapExtraHour> returnData = new List<SapExtraHour>();
            Guid idEmployeeGuid;
            if (Guid.TryParse(idEmployee, out idEmployeeGuid))
            {
                var employee = _logic.CrudService.Get<EmployeeDto>(idEmployeeGuid);
                if (employee == null)
                {
                    return returnData;
                }

                var extras = _logic.CrudService.GetByFilters<ExtraHourDto>(new[]
                {
                    CrudFilter.Equal(nameof(ExtraHourDto.IdEmployees), idEmployeeGuid),
                    CrudFilter.Between(nameof(ExtraHourDto.Date), startDate, endDate)
                }, new[]
                {
                    CrudOrderBy.Ascending(nameof(ExtraHourDto.Date))
                });

                // Work resumes for the whole range are loaded once here and matched per extra-hour
                // record in memory, rather than queried inside the loop.
                var workResumes = _logic.WorkResumeRepository.GetWorkResumeAggregate(new List<Guid>() { idEmployeeGuid }, startDate, endDate);

                foreach (var extra in extras)
                {
                    // The extra-hour type must exist in the cached auxiliary table, because its
                    // Code becomes the exported code. Records with an unknown type are silently
                    // left out.
                    var tipeExtra = _logic.AuxiliarTables.TypeExtraHours.FirstOrDefault(x => x.IdTypeExtraHours == extra.IdTypeExtraHours);
                    if (tipeExtra != null)
                    {
                        // Matching is by calendar day only. If several resumes share a day, the
                        // first one returned decides the result.
                        var dailyworkResume = workResumes.FirstOrDefault(wr => wr.WorkResume.Date.Date == extra.Date.Date);
                        if (dailyworkResume != null)
                        {
                            // Only days whose work resume is closed are exported. Days without any
                            // resume are also skipped.
                            if (dailyworkResume.WorkResume.Closed)
                            {
                                SapExtraHour sapextrahour = new SapExtraHour();
                                sapextrahour.RhEmployeeNumber = employee.RhEmployeeNumber;
                                sapextrahour.Date = extra.Date.ToString("yyyy-MM-dd HH:mm:ss");
                                sapextrahour.Code = tipeExtra.Code;
                                // Quantity is rounded to two decimals and formatted with the
                                // current culture, so the separator may be a comma. For example,
                                // 1.5 becomes "1.50" and 8 becomes "8.00".
                                sapextrahour.Quantity = string.Format("{0:0.00}", Math.Round(Convert.ToDouble(extra.Quantity), 2));
                                returnData.Add(sapextrahour);
                            }
                        }
                    }
                }
            }

            return returnData;
        }

        /// <summary>
        /// Same selection and formatting as getExtraHours. The only difference is the gate at the
        /// end: the day's work resume must have ExtraHoursAproved set instead of Closed.
        /// </summary>
        public List<SapExtraHour> getExtraHoursAO(string idEmployee, DateTime startDate, DateTime endDate)
        {
            List<SapExtraHour> returnData = new List<SapExtraHour>();
            Guid idEmployeeGuid;
            if (Guid.TryParse(idEmployee, out idEmployeeGuid))
            {
                var employee = _logic.CrudService.Get<EmployeeDto>(idEmployeeGuid);
                if (employee == null)
                {
                    return returnData;
                }

                var extras = _logic.CrudService.GetByFilters<ExtraHourDto>(new[]
                {
                    CrudFilter.Equal(nameof(ExtraHourDto.IdEmployees), idEmployeeGuid),
                    CrudFilter.Between(nameof(ExtraHourDto.Date), startDate, endDate)
                }, new[]
                {
                    CrudOrderBy.Ascending(nameof(ExtraHourDto.Date))
                });
                var workResumes = _logic.WorkResumeRepository.GetWorkResumeAggregate(new List<Guid>() { idEmployeeGuid }, startDate, endDate);

                foreach (var extra in extras)
                {
                    var tipeExtra = _logic.AuxiliarTables.TypeExtraHours.FirstOrDefault(x => x.IdTypeExtraHours == extra.IdTypeExtraHours);
                    if (tipeExtra != null)
                    {
                        var dailyworkResume = workResumes.FirstOrDefault(wr => wr.WorkResume.Date.Date == extra.Date.Date);
                        if (dailyworkResume != null)
                        {
                            // This approval flag replaces the Closed check used by getExtraHours.
                            // A day can pass one gate and fail the other.
                            if (dailyworkResume.WorkResume.ExtraHoursAproved)
                            {
                                SapExtraHour sapextrahour = new SapExtraHour();
                                sapextrahour.RhEmployeeNumber = employee.RhEmployeeNumber;
                                sapextrahour.Date = extra.Date.ToString("yyyy-MM-dd HH:mm:ss");
                                sapextrahour.Code = tipeExtra.Code;
                                sapextrahour.Quantity = string.Format("{0:0.00}", Math.Round(Convert.ToDouble(extra.Quantity), 2));
                                returnData.Add(sapextrahour);
                            }
                        }
                    }
                }
            }

            return returnData;
        }

        /// <summary>
        /// Each line is the employee number, an 8-digit yyyyMMdd date, the type code and the
        /// quantity left-padded with zeros to 10 characters. For example, "1.50" becomes
        /// "0000001.50".
        /// </summary>
        public void generateFileExtraHours(string fileName, List<SapExtraHour> data)
        {
            StreamWriter file = File.CreateText(fileName);
            foreach (var extra in data)
            {
                string writeline = "";
                writeline += extra.RhEmployeeNumber;

                DateTime date;
                if (DateTime.TryParse(extra.Date, out date))
                {
                    writeline += date.ToString("yyyyMMdd");
                }
                else
                {
                    // The fallback strips dashes, colons and spaces and keeps the first eight
                    // characters. For the "yyyy-MM-dd HH:mm:ss" text built by the get methods,
                    // that is exactly the date digits. Substring throws if fewer than eight
                    // characters remain.
                    writeline += extra.Date.Replace("-", "").Replace(":", "").Replace(" ", "").Substring(0, 8);
                }

                writeline += extra.Code;
                string quantity = extra.Quantity;
                // Padding only adds characters. A quantity already longer than 10 characters is
                // written in full.
                while (quantity.Length < 10)
                {
                    quantity = "0" + quantity;
                }

                writeline += quantity;

                file.WriteLine(writeline);
            }

            if (file != null)
            {
                file.Close();
            }
        }

        /// <summary>
        /// Guid.Parse throws on a malformed id. The employee is looked up in the cached auxiliary
        /// list, not through the CRUD service, and an unknown employee returns an empty list before
        /// any absence query runs.
        /// </summary>
        public List<SapAbsence> getAbsences(string idEmployee, DateTime startDate, DateTime endDate)
        {
            List<SapAbsence> returnData = new List<SapAbsence>();
            Guid idEmployees = Guid.Parse(idEmployee);
            List<Guid> idEmployeeList = new List<Guid> { idEmployees };

            EmployeeDto employee = _logic.AuxiliarTables.Employees.FirstOrDefault(e => e.IdEmployees == idEmployees);
            if (employee == null)
            {
                return returnData;
            }
            // The last four arguments are passed as fixed literals.
            var absences = _logic.AbsenceRepository.GetAbsencesWithReasonListDto(
                idEmployeeList,
                startDate,
                endDate,
                null,
                0,
                1,
                true);
            // The absence and vacation results are each null-checked, so either may be missing
            // without affecting the other.
            if (absences != null)
            {
                foreach (var absence in absences)
                {
                    SapAbsence sapabsence = new SapAbsence();
                    sapabsence.RhEmployeeNumber = employee.RhEmployeeNumber;
                    sapabsence.EmployeeName = employee.Name;
                    // Default DateTime.ToString uses the current culture. generateFileAbsences
                    // re-parses it with the same culture before reformatting.
                    sapabsence.StartDate = absence.StartDate.ToString();
                    sapabsence.EndDate = absence.EndDate.ToString();
                    sapabsence.ReasonName = absence.Reason.Name;
                    // Every absence must carry a loaded Reason, because its name and code are read
                    // directly.
                    sapabsence.ReasonCode = absence.Reason.Code;
                    returnData.Add(sapabsence);
                }
            }

            // Vacations are appended after all absences, so the output is not sorted by date
            // across the two sources.
            var vacations = _logic.VacationRepository.GetVacationListDto(
                idEmployeeList,
                startDate,
                endDate,
                1);
            if (vacations != null)
            {
                foreach (var vacation in vacations)
                {
                    SapAbsence sapabsence = new SapAbsence();
                    sapabsence.RhEmployeeNumber = employee.RhEmployeeNumber;
                    sapabsence.EmployeeName = employee.Name;
                    sapabsence.StartDate = vacation.StartDate.ToString();
                    sapabsence.EndDate = vacation.EndDate.ToString();
                    // Every vacation row gets this same fixed name and code, whatever the vacation
                    // record contains.
                    sapabsence.ReasonName = "Férias";
                    sapabsence.ReasonCode = "0101";
                    returnData.Add(sapabsence);
                }
            }

            return returnData;
        }

        /// <summary>
        /// Each line is the employee number, then the start and end timestamps as 12-digit
        /// yyyyMMddHHmm each, then the reason code. A date that fails to parse is written as its
        /// raw text instead.
        /// </summary>
        public void generateFileAbsences(string fileName, List<SapAbsence> data)
        {
            StreamWriter file = File.CreateText(fileName);
            foreach (var absence in data)
            {
                string writeline = "";
                writeline += absence.RhEmployeeNumber;

                DateTime date;
                if (DateTime.TryParse(absence.StartDate, out date))
                {
                    writeline += date.ToString("yyyyMMddHHmm");
                }
                else
                {
                    writeline += absence.StartDate;
                }

                if (DateTime.TryParse(absence.EndDate, out date))
                {
                    writeline += date.ToString("yyyyMMddHHmm");
                }
                else
                {
                    writeline += absence.EndDate;
                }

                writeline += absence.ReasonCode;

                file.WriteLine(writeline);
            }

            if (file != null)
            {
                file.Close();
            }
        }

        /// <summary>
        /// No date range is applied, so every profile assignment the repository returns for the
        /// employee is exported. An invalid id yields an empty list.
        /// </summary>
        public List<SapChangeScale> getChangeScale(string idEmployee)
        {
            List<SapChangeScale> returnData = new List<SapChangeScale>();
            Guid idEmployeeGuid;
            if (Guid.TryParse(idEmployee, out idEmployeeGuid))
            {
                var employeeprofiles = _logic.ProfileRepository.GetEmployeeProfileListDto(new List<Guid> { idEmployeeGuid });

                foreach (var profile in employeeprofiles)
                {
                    // Both the profile and the employee are fetched inside the loop, so the
                    // employee is reloaded for each assignment. A row is produced only when both
                    // lookups succeed.
                    var profiledata = _logic.CrudService.Get<ProfileDto>(profile.IdProfile);
                    var employeedata = _logic.CrudService.Get<EmployeeDto>(idEmployeeGuid);
                    if (profiledata != null && employeedata != null)
                    {
                        SapChangeScale sapchangescale = new SapChangeScale();
                        sapchangescale.RhEmployeeNumber = employeedata.RhEmployeeNumber;
                        // DataInit and DataEnd become the start and end of the period, and the
                        // profile's Code is the exported value.
                        sapchangescale.StartDate = profile.DataInit.ToString("yyyy-MM-dd HH:mm:ss");
                        sapchangescale.EndDate = profile.DataEnd.ToString("yyyy-MM-dd HH:mm:ss");
                        sapchangescale.Code = profiledata.Code;
                        returnData.Add(sapchangescale);
                    }
                }
            }

            return returnData;
        }

        /// <summary>
        /// Each line is the employee number, start and end as 8-digit yyyyMMdd dates, then the
        /// profile code. The time of day from the get method is dropped here.
        /// </summary>
        public void generateFileChangeScale(string fileName, List<SapChangeScale> data)
        {
            StreamWriter file = File.CreateText(fileName);
            foreach (var change in data)
            {
                string writeline = "";
                writeline += change.RhEmployeeNumber;

                DateTime date;
                if (DateTime.TryParse(change.StartDate, out date))
                {
                    writeline += date.ToString("yyyyMMdd");
                }
                else
                {
                    writeline += change.StartDate;
                }

                if (DateTime.TryParse(change.EndDate, out date))
                {
                    writeline += date.ToString("yyyyMMdd");
                }
                else
                {
                    writeline += change.EndDate;
                }

                writeline += change.Code;
                file.WriteLine(writeline);
            }

            if (file != null)
            {
                file.Close();
            }
        }

        /// <summary>
        /// The schedule-change query runs before the employee check. A missing employee still
        /// returns an empty list, and an invalid id does so without any query.
        /// </summary>
        public List<SapChangeSchedule> getChangeSchedule(string idEmployee, DateTime start, DateTime stop)
        {
            List<SapChangeSchedule> returnData = new List<SapChangeSchedule>();
            Guid idEmployeeGuid;
            if (Guid.TryParse(idEmployee, out idEmployeeGuid))
            {
                var employee = _logic.CrudService.Get<EmployeeDto>(idEmployeeGuid);
                var employeeSchedulechanges = _logic.ScheduleChangeRepository.GetScheduleChangeViewModel(
                    new List<Guid>() { idEmployeeGuid },
                    start,
                    stop);
                if (employee != null)
                {
                    foreach (var change in employeeSchedulechanges)
                    {
                        SapChangeSchedule sapchangeschedule = new SapChangeSchedule();
                        sapchangeschedule.RhEmployeeNumber = employee.RhEmployeeNumber;
                        sapchangeschedule.Date = change.ScheduleChange.Date.ToString("yyyy-MM-dd HH:mm:ss");
                        // The exported code is the schedule in force after the change, taken from
                        // ScheduleAfter.
                        sapchangeschedule.Code = change.ScheduleAfter.Code;
                        returnData.Add(sapchangeschedule);
                    }
                }
            }

            return returnData;
        }

        /// <summary>
        /// Each change is a single day, but the line repeats that date as two 8-digit fields,
        /// giving the same start-plus-end shape as generateFileChangeScale. The schedule code
        /// follows.
        /// </summary>
        public void generateFileChangeSchedule(string fileName, List<SapChangeSchedule> data)
        {
            StreamWriter file = File.CreateText(fileName);
            foreach (var change in data)
            {
                string writeline = "";
                writeline += change.RhEmployeeNumber;

                DateTime date;
                if (DateTime.TryParse(change.Date, out date))
                {
                    writeline += date.ToString("yyyyMMdd");
                    writeline += date.ToString("yyyyMMdd");
                }
                else
                {
                    writeline += change.Date;
                    writeline += change.Date;
                }

                writeline += change.Code;
                file.WriteLine(writeline);
            }

            if (file != null)
            {
                file.Close();
            }
        }

        /// <summary>
        /// Returns at most one row: none if the id is invalid or the employee is unknown.
        /// </summary>
        public List<SapEmployeeId> getIDs(string idEmployee)
        {
            List<SapEmployeeId> returnData = new List<SapEmployeeId>();
            Guid idEmployeeGuid;
            if (Guid.TryParse(idEmployee, out idEmployeeGuid))
            {
                var employee = _logic.CrudService.Get<EmployeeDto>(idEmployeeGuid);
                if (employee != null)
                {
                    SapEmployeeId sapemployeeid = new SapEmployeeId();
                    sapemployeeid.RhEmployeeNumber = employee.RhEmployeeNumber;
                    sapemployeeid.Number = employee.Number.ToString();
                    returnData.Add(sapemployeeid);
                }
            }

            return returnData;
        }

        /// <summary>
        /// Each line is the employee number followed by the internal number left-padded with zeros
        /// to 8 characters, for example 42 becomes "00000042". Longer numbers are written
        /// unchanged.
        /// </summary>
        public void generateFileIDs(string fileName, List<SapEmployeeId> data)
        {
            StreamWriter file = File.CreateText(fileName);
            foreach (var employee in data)
            {
                string writeline = "";
                writeline += employee.RhEmployeeNumber;
                string number = employee.Number;
                while (number.Length < 8)
                {
                    number = "0" + number;
                }

                writeline += number;
                file.WriteLine(writeline);
            }

            if (file != null)
            {
                file.Close();
            }
        }

        /// <summary>
        /// For each calendar day from startDate to stopDate inclusive, sums the time the employee
        /// was present inside the configured night window. Days with at least one whole hour (after
        /// rounding) produce one row. Guid.Parse in the lambda throws on a malformed id, before the
        /// try block.
        /// </summary>
        public List<SapNightWork> getNightWork(string idEmployee, DateTime startDate, DateTime stopDate)
        {
            List<SapNightWork> returnData = new List<SapNightWork>();
            EmployeeDto employee = _logic.AuxiliarTables.Employees.FirstOrDefault(x => x.IdEmployees == Guid.Parse(idEmployee));
            if (employee == null)
            {
                return returnData;
            }

            // Only the time-of-day parts of these two parameter values are used. They are
            // reapplied to each day in the loop.
            EmployeeParameterSettings parameters = _logic.Core.GetEmployeeParametersDto(employee);

            DateTime nightshiftBeginTime = parameters.ExtraHourNightShift;
            DateTime nightshiftEndTime = parameters.ExtraHourNightShiftEnd;

            try
            {
                while (startDate <= stopDate)
                {
                    // The default movement window is the whole calendar day. A schedule for the
                    // day replaces it with its own start and end, which may reach into the
                    // neighbouring day.
                    DateTime thisStart = new DateTime(startDate.Year, startDate.Month, startDate.Day, 0, 0, 0);
                    DateTime thisStop = new DateTime(startDate.Year, startDate.Month, startDate.Day, 23, 59, 59);
                    bool scheduleStartPreviousDay = false;

                    ScheduleDto schedule = _logic.Core.GetScheduleFromDate(idEmployee, startDate);
                    if (schedule != null)
                    {
                        thisStart = schedule.StartOfDay;
                        thisStop = schedule.EndOfDay;
                        scheduleStartPreviousDay = schedule.StartPreviousDay;
                    }

                    // With a night shift from 22:00 to 07:00, day D gets nightFrom = D 22:00 and
                    // nightTo = D+1 07:00. If the schedule starts on the previous day, both move
                    // back one day to D-1 22:00 and D 07:00.
                    DateTime nightFrom = new DateTime(startDate.Year, startDate.Month, startDate.Day, nightshiftBeginTime.Hour, nightshiftBeginTime.Minute, nightshiftBeginTime.Second);
                    DateTime nightTo = new DateTime(startDate.Year, startDate.Month, startDate.Day, nightshiftEndTime.Hour, nightshiftEndTime.Minute, nightshiftEndTime.Second);
                    nightTo = nightTo.AddDays(1);

                    if (scheduleStartPreviousDay)
                    {
                        nightFrom = nightFrom.AddDays(-1);
                        nightTo = nightTo.AddDays(-1);
                    }

                    // Starts at DateTime.MinValue. An exit with no earlier entry that day is
                    // therefore treated as if the entry came before nightFrom, and is counted from
                    // nightFrom.
                    DateTime lastEntrance = new DateTime(); ;
                    var returnMovements = _logic.MovementRepository.GetAggregateList(
                        new MovementAggregateFilter()
                        {
                            EmployeeIds = new List<Guid>() { Guid.Parse(idEmployee) },
                            StartDate = thisStart,
                            EndDate = thisStop
                        })
                        .Where(m => string.IsNullOrEmpty(m.Movement.WorkCode) || m.Movement.WorkCode == "0")
                        .OrderBy(m => m.Movement.Date)
                        .ToList();

                    TimeSpan totalWorkTime = new TimeSpan(0, 0, 0);
                    bool additionalMovementCheck = false;
                    if (returnMovements != null)
                    {
                        foreach (var kv in returnMovements)
                        {
                            string type = kv.Movement.MovimentType.ToString();
                            var date = kv.Movement.Date;

                            if (DomainLogicHelper.IsEntryMovement(type))
                            {
                                lastEntrance = date;
                                // nightTo minus one day is the end of the morning night stretch,
                                // for example D 07:00. An entry before it flags that the following
                                // exit may need early-morning time added.
                                var dayBeforeNightTo = nightTo.AddDays(-1);
                                if (date < dayBeforeNightTo)
                                {
                                    additionalMovementCheck = true;
                                }
                            }
                            else if (DomainLogicHelper.IsExitMovement(type))
                            {
                                // Exits after nightFrom get the evening overlap: from the later of
                                // the last entry and nightFrom, up to the earlier of the exit and
                                // nightTo. For example, entry D 20:00 and exit D 23:30 add 1h30.
                                // Each of these branches clears the morning flag.
                                if (date > nightFrom)
                                {
                                    if (date > nightTo)
                                    {
                                        // An exit after nightTo counts nothing when the last entry
                                        // was also at or after nightTo.
                                        if (lastEntrance < nightTo)
                                        {
                                            if (lastEntrance < nightFrom)
                                            {
                                                totalWorkTime += (nightTo - nightFrom);
                                                additionalMovementCheck = false;
                                            }
                                            else
                                            {
                                                totalWorkTime += (nightTo - lastEntrance);
                                                additionalMovementCheck = false;
                                            }
                                        }
                                    }
                                    else if (lastEntrance < nightFrom)
                                    {
                                        totalWorkTime += (date - nightFrom);
                                        additionalMovementCheck = false;
                                    }
                                    else
                                    {
                                        totalWorkTime += (date - lastEntrance);
                                        additionalMovementCheck = false;
                                    }
                                }

                                // Handles early-morning work. Entry D 05:00 and exit D 09:00 with
                                // a 07:00 end give morningNightEnd = D 07:00, which adds 2h. The
                                // flag is cleared either way.
                                if (additionalMovementCheck)
                                {
                                    var dayBeforeNightTo = nightTo.AddDays(-1);
                                    var morningNightEnd = date < dayBeforeNightTo ? date : dayBeforeNightTo;
                                    if (lastEntrance < morningNightEnd)
                                    {
                                        totalWorkTime += (morningNightEnd - lastEntrance);
                                    }
                                    additionalMovementCheck = false;
                                }
                            }
                        }
                    }

                    // Only the Minutes component is checked. A total of 1h56m rounds up to 2h00,
                    // dropping the minutes and seconds, and the TimeSpan constructor carries 24
                    // hours over into days.
                    if (totalWorkTime.Minutes > 55)
                    {
                        totalWorkTime = new TimeSpan(totalWorkTime.Days, totalWorkTime.Hours + 1, 0, 0);
                    }

                    // Only the Hours component is tested. Totals under one hour, such as 0h50m,
                    // produce no row for the day.
                    if (totalWorkTime.Hours > 0)
                    {
                        // A blank payroll number falls back to the employee's internal number, so
                        // the row still carries an identifier.
                        string codSap = employee.RhEmployeeNumber.Trim();
                        if (codSap == string.Empty)
                        {
                            codSap = employee.Number.ToString();
                        }

                        // TotalHours is rounded to two decimals and converted with the current
                        // culture, so 1h30m is stored as "1.5".
                        double totalhours = Math.Round(totalWorkTime.TotalHours, 2);
                        returnData.Add(new SapNightWork() {
                            RhEmployeeNumber = codSap,
                            Name = employee.Name,
                            Date = startDate.ToString(),
                            Code = _logic.Parameters.ParametersDto.NightWorkCode,
                            Hours = totalhours.ToString()
                        });
                    }

                    startDate = startDate.AddDays(1);
                }
            }
            catch (Exception ex)
            {
                // Any exception during the loop is logged and the rows gathered so far are
                // returned, so the remaining days are left out without the caller being told.
                AppLog.Log.Error("", ex);
            }

            return returnData;
        }

        /// <summary>
        /// Each line is the employee number, an 8-digit yyyyMMdd date, the night-work code and the
        /// hours. The hours are re-read from the string, formatted with two decimals and
        /// left-padded with zeros to 10 characters, so "1.5" becomes "1.50" and then "0000001.50".
        /// </summary>
        public void generateFileNightWork(string fileName, List<SapNightWork> data)
        {
            StreamWriter file = File.CreateText(fileName);
            foreach (var nightwork in data)
            {
                string writeline = "";
                writeline += nightwork.RhEmployeeNumber;

                DateTime date;
                if (DateTime.TryParse(nightwork.Date, out date))
                {
                    writeline += date.ToString("yyyyMMdd");
                }
                else
                {
                    writeline += nightwork.Date;
                }

                writeline += nightwork.Code;
                
                // Conversions.GetDouble is called with 0 as its second argument, and the result is
                // rounded again to two decimals before formatting.
                string hours = string.Format("{0:0.00}", Math.Round(Conversions.GetDouble(nightwork.Hours, 0), 2));
                while (hours.Length < 10)
                {
                    hours = "0" + hours;
                }

                writeline += hours;


                file.WriteLine(writeline);
            }

            if (file != null)
            {
                file.Close();
            }

        }
    }
}
