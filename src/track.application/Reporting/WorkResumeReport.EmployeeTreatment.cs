/*
 * Builds the rows of an employee treatment report: one EmployeeTreatmentViewModel per employee and
 * day, each pairing a WorkResumeDto with an HourPackageResumeDto. When the PortalUseDemo parameter
 * is on, the method assembles a fixed in-memory set for two employees from inline literals and
 * tuple tables, converting "hh:mm" text through two local helpers declared at the end of the
 * method. Otherwise it reads rows from the work-resume repository and, when AllDaysInReports is
 * set, adds a row for each requested day that has none, coloured for holidays or weekends. Both
 * paths pass the list to EmployeeInfoMerger and return it sorted by Number, then Date.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using track.application.Dtos.Helpers;
using track.application.Helpers;
using track.application.ViewModels;
using track.domain;
using track.domain.Constants;
using track.domain.Entities;
using track.resources.Resources.Localization;

namespace track.application.Reporting
{
    public partial class WorkResumeReport : ReportBase
    {
        /// <summary>
        /// Returns one row per employee and day for the treatment view. The parameters drive only
        /// the repository path; with the demo parameter set, the method returns the same hard-coded
        /// rows whatever ids and range are passed. Both paths end with
        /// EmployeeInfoMerger.MergeEmployeeDisplayInfo and a sort by Number then Date. Callers
        /// therefore receive a new list ordered by employee number, with days ascending inside each
        /// employee.
        /// </summary>
        public List<EmployeeTreatmentViewModel> GetEmployeeTreatmentViewModel(List<Guid> idEmployeeList, DateTime startDate, DateTime endDate)
        {
            // The demo branch builds its rows from literals and does not call the repository. It
            // returns before the gap-filling code below can run. Its rows are added in groups per
            // employee rather than in final order, and the sort at the end of this branch puts
            // them in order.
            if (pLogic.Parameters.ParametersDto.PortalUseDemo)
            {
                // Accumulates the demo rows. Rows of both demo employees share this list and are
                // separated by the final sort on Number.
                List<EmployeeTreatmentViewModel> list = new List<EmployeeTreatmentViewModel>();
                // Fixed id of the first demo employee; rows built with it carry Number 1000. The
                // auxiliarData3 loop and the later-month blocks reuse this variable, so changing
                // the value moves all of those rows together.
                Guid idEmployee = Guid.Parse("83af10a4-e22f-4436-bd5a-aa1357952787");
                // First demo row: a day with no punches, no work-resume id (Guid.Empty) and IsNew
                // set. It uses the holiday colour pair "#FF00FF"/"#000080" and the "- Feriado"
                // observation. It sets no MinWorkHours or EfectiveWorkHours, so those keep
                // whatever WorkResumeDto initialises them to.
                DateTime dateOne = DateTime.Parse("2021-01-01");
                // Each view model pairs a WorkResumeDto (punches, durations, colours,
                // observations) with an HourPackageResumeDto for the same employee and day. Day,
                // Month and Year are copied from the date on both parts. ExtraHoursAproved is the
                // negation of ApprovalExtraHoursRequired: when approval is not required the extra
                // hours start out approved, and when it is required they start unapproved. Number
                // is the primary sort key at the end of the branch.
                list.Add(new EmployeeTreatmentViewModel
                {
                    WorkResume = new WorkResumeDto
                    {
                        IdWorkResume = Guid.Empty,
                        IdEmployee = idEmployee,
                        Date = dateOne,
                        Day = dateOne.Day,
                        Month = dateOne.Month,
                        Year = dateOne.Year,
                        BackColor = "#FF00FF",
                        TextColor = "#000080",
                        Observations = "- Feriado",
                        IsNew = true,
                        ExtraHoursAproved = (!pLogic.Parameters.ParametersDto.ApprovalExtraHoursRequired)
                    },
                    HourPackageResume = new HourPackageResumeDto
                    {
                        IdEmployee = idEmployee,
                        Date = dateOne,
                        Day = dateOne.Day,
                        Month = dateOne.Month,
                        Year = dateOne.Year,
                        Approved = true,
                        IdTypeHourPackageReal = AppIdentifiers.idTypeHoursPackageRealPackageHours,
                        JustificationByEmployee = true,
                        IsNew = true
                    },
                    Number = 1000,
                    Name = "Pedro Costa",
                    DepartmentName = "Departamento Desenvolvimento Software"
                });
                // Rest-day row: DarkGray background, Black text, no id, no punches and IsNew true
                // on both parts. The same colours and IsNew flag repeat for the rest days below,
                // whether written inline or produced through the IsRest flag of the tuple tables.
                DateTime dateTwo = DateTime.Parse("2021-01-02");
                list.Add(new EmployeeTreatmentViewModel
                {
                    WorkResume = new WorkResumeDto
                    {
                        IdWorkResume = Guid.Empty,
                        IdEmployee = idEmployee,
                        Date = dateTwo,
                        Day = dateTwo.Day,
                        Month = dateTwo.Month,
                        Year = dateTwo.Year,
                        BackColor = "DarkGray",
                        TextColor = "Black",
                        IsNew = true,
                        ExtraHoursAproved = (!pLogic.Parameters.ParametersDto.ApprovalExtraHoursRequired)
                    },
                    HourPackageResume = new HourPackageResumeDto
                    {
                        IdEmployee = idEmployee,
                        Date = dateTwo,
                        Day = dateTwo.Day,
                        Month = dateTwo.Month,
                        Year = dateTwo.Year,
                        Approved = true,
                        IdTypeHourPackageReal = AppIdentifiers.idTypeHoursPackageRealPackageHours,
                        JustificationByEmployee = true,
                        IsNew = true
                    },
                    Number = 1000,
                    Name = "Pedro Costa",
                    DepartmentName = "Departamento Desenvolvimento Software"
                });
                // Next rest day. It matches the previous row except for the date, and Day, Month
                // and Year follow the new date.
                DateTime dateThree = DateTime.Parse("2021-01-03");
                list.Add(new EmployeeTreatmentViewModel
                {
                    WorkResume = new WorkResumeDto
                    {
                        IdWorkResume = Guid.Empty,
                        IdEmployee = idEmployee,
                        Date = dateThree,
                        Day = dateThree.Day,
                        Month = dateThree.Month,
                        Year = dateThree.Year,
                        BackColor = "DarkGray",
                        TextColor = "Black",
                        IsNew = true,
                        ExtraHoursAproved = (!pLogic.Parameters.ParametersDto.ApprovalExtraHoursRequired)
                    },
                    HourPackageResume = new HourPackageResumeDto
                    {
                        IdEmployee = idEmployee,
                        Date = dateThree,
                        Day = dateThree.Day,
                        Month = dateThree.Month,
                        Year = dateThree.Year,
                        Approved = true,
                        IdTypeHourPackageReal = AppIdentifiers.idTypeHoursPackageRealPackageHours,
                        JustificationByEmployee = true,
                        IsNew = true
                    },
                    Number = 1000,
                    Name = "Pedro Costa",
                    DepartmentName = "Departamento Desenvolvimento Software"
                });
                // Worked day with six punches forming three pairs. EfectiveWorkHours is the sum of
                // the pairs: 04:51→13:00 is 489 minutes, 14:00→18:00 is 240 and 19:00→19:30 is 30,
                // giving 759. ExtraHoursOriginalValue is 759 − 480 = 279, the time above the
                // eight-hour MinWorkHours. Durations are stored as GetMinimunDate() plus an
                // offset, so 759 minutes becomes that base plus 12:39. The package Total is a
                // separate figure: 120 minutes, from "02:00".
                DateTime dateFour = DateTime.Parse("2021-01-04");
                list.Add(new EmployeeTreatmentViewModel
                {
                    WorkResume = new WorkResumeDto
                    {
                        IdWorkResume = Guid.Parse("a278f6af-d146-4c7a-9e52-ee8181f5a7ab"),
                        IdEmployee = idEmployee,
                        Date = dateFour,
                        Day = dateFour.Day,
                        Month = dateFour.Month,
                        Year = dateFour.Year,
                        M1 = ParseTime("04:51", dateFour),
                        M2 = ParseTime("13:00", dateFour),
                        M3 = ParseTime("14:00", dateFour),
                        M4 = ParseTime("18:00", dateFour),
                        M5 = ParseTime("19:00", dateFour),
                        M6 = ParseTime("19:30", dateFour),
                        StartOfDay = dateFour.Date,
                        EndOfDay = dateFour.Date.AddDays(1).AddSeconds(-1),
                        MinWorkHours = AppConstants.GetMinimunDate().AddHours(8),
                        EfectiveWorkHours = AppConstants.GetMinimunDate().Add(TimeSpan.FromMinutes(759)),
                        ExtraHoursOriginalValue = AppConstants.GetMinimunDate().Add(TimeSpan.FromMinutes(279)),
                        BackColor = "White",
                        TextColor = "Black",
                        Observations = "Horas Extra",
                        IsNew = false,
                        ExtraHoursAproved = (!pLogic.Parameters.ParametersDto.ApprovalExtraHoursRequired)
                    },
                    HourPackageResume = new HourPackageResumeDto
                    {
                        IdHoursPackageResume = Guid.Parse("046a3e83-3a9e-4da9-8139-3dd866dc7f00"),
                        IdEmployee = idEmployee,
                        Date = dateFour,
                        Day = dateFour.Day,
                        Month = dateFour.Month,
                        Year = dateFour.Year,
                        Total = ParseMinutesFromTime("02:00"),
                        Approved = true,
                        IdTypeHourPackageReal = AppIdentifiers.idTypeHoursPackageRealPackageHours,
                        JustificationByEmployee = true,
                        IsNew = false
                    },
                    Number = 1000,
                    Name = "Pedro Costa",
                    DepartmentName = "Departamento Desenvolvimento Software"
                });
                // Short day with one punch pair: 08:00→14:00 is 360 minutes, which is 120 short of
                // the eight-hour minimum. That 120 appears both as LateTime and as the "02:00" in
                // the absence text. The red "#FF0000" pair marks the absence. The package Total
                // parses "00:00", which ParseMinutesFromTime short-circuits to 0.
                DateTime dateFive = DateTime.Parse("2021-01-05");
                list.Add(new EmployeeTreatmentViewModel
                {
                    WorkResume = new WorkResumeDto
                    {
                        IdWorkResume = Guid.Parse("a360ad2d-765d-453c-ab46-067ef240af12"),
                        IdEmployee = idEmployee,
                        Date = dateFive,
                        Day = dateFive.Day,
                        Month = dateFive.Month,
                        Year = dateFive.Year,
                        M1 = ParseTime("08:00", dateFive),
                        M2 = ParseTime("14:00", dateFive),
                        StartOfDay = dateFive.Date,
                        EndOfDay = dateFive.Date.AddDays(1).AddSeconds(-1),
                        MinWorkHours = AppConstants.GetMinimunDate().AddHours(8),
                        EfectiveWorkHours = AppConstants.GetMinimunDate().Add(TimeSpan.FromMinutes(360)),
                        LateTime = AppConstants.GetMinimunDate().Add(TimeSpan.FromMinutes(120)),
                        BackColor = "#FF0000",
                        TextColor = "#000000",
                        Observations = "Falta Injustificada - 02:00",
                        AbsenceDescription = "Falta Injustificada - 02:00",
                        IsNew = false,
                        ExtraHoursAproved = (!pLogic.Parameters.ParametersDto.ApprovalExtraHoursRequired)
                    },
                    HourPackageResume = new HourPackageResumeDto
                    {
                        IdHoursPackageResume = Guid.Parse("bbcfd328-7d71-4107-ba74-52546591b219"),
                        IdEmployee = idEmployee,
                        Date = dateFive,
                        Day = dateFive.Day,
                        Month = dateFive.Month,
                        Year = dateFive.Year,
                        Total = ParseMinutesFromTime("00:00"),
                        Approved = true,
                        IdTypeHourPackageReal = AppIdentifiers.idTypeHoursPackageRealPackageHours,
                        JustificationByEmployee = true,
                        IsNew = false
                    },
                    Number = 1000,
                    Name = "Pedro Costa",
                    DepartmentName = "Departamento Desenvolvimento Software"
                });
                // Table of ordinary days for the first demo employee, read by the loop below. Each
                // tuple gives the date, the two ids, an in punch and an out punch, an extra-hour
                // string, the package Total and IsRest. Rest tuples carry Guid.Empty ids and empty
                // strings, which the loop does not parse because it continues before reaching
                // them. For a worked tuple, Total equals the punch span minus eight hours:
                // 04:57→13:31 is 514 minutes, and 514 − 480 = 34, written "00:34".
                var auxiliarData = new[]
                {
                    (Date: DateTime.Parse("2021-01-06"), WorkResumeId: Guid.Parse("3478ee5e-8792-4817-aa20-505b0b195246"), HourPackageResumeId: Guid.Parse("aabd7050-6943-4cd9-bfa6-24aee6ba0120"), M1: "04:57", M2: "13:31", ExtraHoursOriginalValue: "02:03", Total: "00:34", IsRest: false),
                    (Date: DateTime.Parse("2021-01-07"), WorkResumeId: Guid.Parse("14861568-3ce4-477d-8760-cba50d4105c4"), HourPackageResumeId: Guid.Parse("14774e1e-1db3-46ae-b72c-0fd1e9f6f4d9"), M1: "04:57", M2: "13:31", ExtraHoursOriginalValue: "02:03", Total: "00:34", IsRest: false),
                    (Date: DateTime.Parse("2021-01-08"), WorkResumeId: Guid.Parse("07df6a98-9e24-40d2-aca6-76ebd7fdd490"), HourPackageResumeId: Guid.Parse("69756f81-7fd2-42fc-9797-af28dfb75afd"), M1: "04:57", M2: "13:30", ExtraHoursOriginalValue: "02:03", Total: "00:33", IsRest: false),
                    (Date: DateTime.Parse("2021-01-09"), WorkResumeId: Guid.Empty, HourPackageResumeId: Guid.Empty, M1: "", M2: "", ExtraHoursOriginalValue: "", Total: "", IsRest: true),
                    (Date: DateTime.Parse("2021-01-10"), WorkResumeId: Guid.Empty, HourPackageResumeId: Guid.Empty, M1: "", M2: "", ExtraHoursOriginalValue: "", Total: "", IsRest: true),
                    (Date: DateTime.Parse("2021-01-11"), WorkResumeId: Guid.Parse("622896a0-b907-49d7-a9dd-b78a3a17e0f3"), HourPackageResumeId: Guid.Parse("91964563-beb2-49c3-a7aa-136616141b5a"), M1: "04:58", M2: "13:31", ExtraHoursOriginalValue: "02:02", Total: "00:33", IsRest: false),
                    (Date: DateTime.Parse("2021-01-12"), WorkResumeId: Guid.Parse("aa8a3515-b7d0-4b98-88e2-f24fb407f1cb"), HourPackageResumeId: Guid.Parse("43b13769-70ba-4e9a-8ebb-bd01403b6139"), M1: "04:56", M2: "13:31", ExtraHoursOriginalValue: "02:04", Total: "00:35", IsRest: false),
                    (Date: DateTime.Parse("2021-01-13"), WorkResumeId: Guid.Parse("3279e48a-4dfd-4217-9254-b631fdc064e4"), HourPackageResumeId: Guid.Parse("e95f51a8-513f-40a5-886f-665c4d020793"), M1: "04:57", M2: "13:31", ExtraHoursOriginalValue: "02:03", Total: "00:34", IsRest: false),
                    (Date: DateTime.Parse("2021-01-14"), WorkResumeId: Guid.Parse("f72c1fd5-e84a-4fe2-a88a-cb8cf2325a0d"), HourPackageResumeId: Guid.Parse("076b4dd0-1fe9-4242-8714-dc3eefaec6e3"), M1: "04:58", M2: "13:29", ExtraHoursOriginalValue: "02:02", Total: "00:31", IsRest: false),
                    (Date: DateTime.Parse("2021-01-15"), WorkResumeId: Guid.Parse("f21773bb-8364-450e-ad4a-49351368ec6c"), HourPackageResumeId: Guid.Parse("14a2c703-2700-474b-94f9-1bfe3193d205"), M1: "05:28", M2: "14:00", ExtraHoursOriginalValue: "01:32", Total: "00:32", IsRest: false),
                    (Date: DateTime.Parse("2021-01-16"), WorkResumeId: Guid.Empty, HourPackageResumeId: Guid.Empty, M1: "", M2: "", ExtraHoursOriginalValue: "", Total: "", IsRest: true),
                    (Date: DateTime.Parse("2021-01-17"), WorkResumeId: Guid.Empty, HourPackageResumeId: Guid.Empty, M1: "", M2: "", ExtraHoursOriginalValue: "", Total: "", IsRest: true),
                    (Date: DateTime.Parse("2021-01-18"), WorkResumeId: Guid.Parse("a17ac0c6-0b9a-4d83-9e30-d186ffbf7ec6"), HourPackageResumeId: Guid.Parse("18bc2304-ca8b-4c85-8a28-825ed9728a53"), M1: "05:29", M2: "14:00", ExtraHoursOriginalValue: "01:31", Total: "00:31", IsRest: false),
                    (Date: DateTime.Parse("2021-01-19"), WorkResumeId: Guid.Parse("de64d8d4-cad6-4b4a-a8fc-460c56a882d2"), HourPackageResumeId: Guid.Parse("b1268659-6aa8-4745-961d-79d3577a8781"), M1: "04:59", M2: "13:30", ExtraHoursOriginalValue: "02:01", Total: "00:31", IsRest: false)
                };
                // Turns each tuple into one view model, in table order. Rest tuples take the
                // rest-day layout and skip to the next item. The others become worked rows whose
                // durations are rebuilt from the Total string.
                foreach (var item in auxiliarData)
                {
                    DateTime date = item.Date;
                    Guid workResumeId = item.WorkResumeId;
                    Guid hourPackageResumeId = item.HourPackageResumeId;
                    string m1 = item.M1;
                    string m2 = item.M2;
                    string total = item.Total;
                    bool isRest = item.IsRest;
                    // IsRest alone decides the row type; this branch does not read the ids or time
                    // strings of a rest tuple.
                    if (isRest == true)
                    {
                        // Rest row for the first employee, with the same fields as the inline rest
                        // rows above, built from the tuple's date.
                        list.Add(new EmployeeTreatmentViewModel
                        {
                            WorkResume = new WorkResumeDto
                            {
                                IdWorkResume = Guid.Empty,
                                IdEmployee = idEmployee,
                                Date = date,
                                Day = date.Day,
                                Month = date.Month,
                                Year = date.Year,
                                BackColor = "DarkGray",
                                TextColor = "Black",
                                IsNew = true,
                                ExtraHoursAproved = (!pLogic.Parameters.ParametersDto.ApprovalExtraHoursRequired)
                            },
                            HourPackageResume = new HourPackageResumeDto
                            {
                                IdEmployee = idEmployee,
                                Date = date,
                                Day = date.Day,
                                Month = date.Month,
                                Year = date.Year,
                                Approved = true,
                                IdTypeHourPackageReal = AppIdentifiers.idTypeHoursPackageRealPackageHours,
                                JustificationByEmployee = true,
                                IsNew = true
                            },
                            Number = 1000,
                            Name = "Pedro Costa",
                            DepartmentName = "Departamento Desenvolvimento Software"
                        });
                        // Skips the worked-row construction. Without it, the rest tuple would fall
                        // through: ParseTime would return the minimum date for its empty M1 and
                        // M2, and a second, worked row would be added for the same day.
                        continue;
                    }
                    // Rebuilds the worked minutes from the Total: eight hours (480) plus the extra
                    // minutes. For Total "00:34" this is 34 + 480 = 514, which equals the punch
                    // span 04:57→13:31. ExtraHoursOriginalValue below takes the same Total
                    // minutes.
                    int effectiveMinutes = ParseMinutesFromTime(total) + (8 * 60);
                    // Worked row. Punches are anchored to the row's date, StartOfDay is midnight,
                    // and EndOfDay is midnight of the next day minus one second, i.e. 23:59:59.
                    // Durations are offsets from GetMinimunDate(), so 514 minutes is stored as
                    // that base plus 8:34. The package Total holds the extra minutes as an int.
                    // Existing ids and IsNew false set these rows apart from the rest-day rows.
                    list.Add(new EmployeeTreatmentViewModel
                    {
                        WorkResume = new WorkResumeDto
                        {
                            IdWorkResume = workResumeId,
                            IdEmployee = idEmployee,
                            Date = date,
                            Day = date.Day,
                            Month = date.Month,
                            Year = date.Year,
                            M1 = ParseTime(m1, date),
                            M2 = ParseTime(m2, date),
                            StartOfDay = date.Date,
                            EndOfDay = date.Date.AddDays(1).AddSeconds(-1),
                            MinWorkHours = AppConstants.GetMinimunDate().AddHours(8),
                            EfectiveWorkHours = AppConstants.GetMinimunDate().Add(TimeSpan.FromMinutes(effectiveMinutes)),
                            ExtraHoursOriginalValue = AppConstants.GetMinimunDate().Add(TimeSpan.FromMinutes(ParseMinutesFromTime(total))),
                            BackColor = "White",
                            TextColor = "Black",
                            Observations = "Horas Extra",
                            IsNew = false,
                            ExtraHoursAproved = (!pLogic.Parameters.ParametersDto.ApprovalExtraHoursRequired)
                        },
                        HourPackageResume = new HourPackageResumeDto
                        {
                            IdHoursPackageResume = hourPackageResumeId,
                            IdEmployee = idEmployee,
                            Date = date,
                            Day = date.Day,
                            Month = date.Month,
                            Year = date.Year,
                            Total = ParseMinutesFromTime(total),
                            Approved = true,
                            IdTypeHourPackageReal = AppIdentifiers.idTypeHoursPackageRealPackageHours,
                            JustificationByEmployee = true,
                            IsNew = false,
                        },
                        Number = 1000,
                        Name = "Pedro Costa",
                        DepartmentName = "Departamento Desenvolvimento Software"
                    });
                }
                // Second demo employee. Every row built with this id carries Number 1001, so after
                // the final sort these rows come after the Number 1000 rows.
                Guid idEmployee2 = Guid.Parse("4df8fc8c-585c-44bd-a972-e556c728e050");
                // Holiday row for the second employee on the same day as the first employee's
                // opening row. Colours and observation are the same; it differs only in IdEmployee
                // and the display fields.
                DateTime dateSix = DateTime.Parse("2021-01-01");
                list.Add(new EmployeeTreatmentViewModel
                {
                    WorkResume = new WorkResumeDto
                    {
                        IdWorkResume = Guid.Empty,
                        IdEmployee = idEmployee2,
                        Date = dateSix,
                        Day = dateSix.Day,
                        Month = dateSix.Month,
                        Year = dateSix.Year,
                        BackColor = "#FF00FF",
                        TextColor = "#000080",
                        Observations = "- Feriado",
                        IsNew = true,
                        ExtraHoursAproved = (!pLogic.Parameters.ParametersDto.ApprovalExtraHoursRequired)
                    },
                    HourPackageResume = new HourPackageResumeDto
                    {
                        IdEmployee = idEmployee2,
                        Date = dateSix,
                        Day = dateSix.Day,
                        Month = dateSix.Month,
                        Year = dateSix.Year,
                        Approved = true,
                        IdTypeHourPackageReal = AppIdentifiers.idTypeHoursPackageRealPackageHours,
                        JustificationByEmployee = true,
                        IsNew = true
                    },
                    Number = 1001,
                    Name = "Ana Sousa",
                    DepartmentName = "Departamento Desenvolvimento Software"
                });
                // Rest day for the second employee, with the same layout as the first employee's
                // rest rows.
                DateTime dateSeven = DateTime.Parse("2021-01-02");
                list.Add(new EmployeeTreatmentViewModel
                {
                    WorkResume = new WorkResumeDto
                    {
                        IdWorkResume = Guid.Empty,
                        IdEmployee = idEmployee2,
                        Date = dateSeven,
                        Day = dateSeven.Day,
                        Month = dateSeven.Month,
                        Year = dateSeven.Year,
                        BackColor = "DarkGray",
                        TextColor = "Black",
                        IsNew = true,
                        ExtraHoursAproved = (!pLogic.Parameters.ParametersDto.ApprovalExtraHoursRequired)
                    },
                    HourPackageResume = new HourPackageResumeDto
                    {
                        IdEmployee = idEmployee2,
                        Date = dateSeven,
                        Day = dateSeven.Day,
                        Month = dateSeven.Month,
                        Year = dateSeven.Year,
                        Approved = true,
                        IdTypeHourPackageReal = AppIdentifiers.idTypeHoursPackageRealPackageHours,
                        JustificationByEmployee = true,
                        IsNew = true
                    },
                    Number = 1001,
                    Name = "Ana Sousa",
                    DepartmentName = "Departamento Desenvolvimento Software"
                });
                // Next rest day; only the date differs from the previous row.
                DateTime dateEight = DateTime.Parse("2021-01-03");
                list.Add(new EmployeeTreatmentViewModel
                {
                    WorkResume = new WorkResumeDto
                    {
                        IdWorkResume = Guid.Empty,
                        IdEmployee = idEmployee2,
                        Date = dateEight,
                        Day = dateEight.Day,
                        Month = dateEight.Month,
                        Year = dateEight.Year,
                        BackColor = "DarkGray",
                        TextColor = "Black",
                        IsNew = true,
                        ExtraHoursAproved = (!pLogic.Parameters.ParametersDto.ApprovalExtraHoursRequired)
                    },
                    HourPackageResume = new HourPackageResumeDto
                    {
                        IdEmployee = idEmployee2,
                        Date = dateEight,
                        Day = dateEight.Day,
                        Month = dateEight.Month,
                        Year = dateEight.Year,
                        Approved = true,
                        IdTypeHourPackageReal = AppIdentifiers.idTypeHoursPackageRealPackageHours,
                        JustificationByEmployee = true,
                        IsNew = true
                    },
                    Number = 1001,
                    Name = "Ana Sousa",
                    DepartmentName = "Departamento Desenvolvimento Software"
                });
                // One punch pair: 04:51→13:30 is 519 minutes. 519 − 480 = 39 gives both
                // ExtraHoursOriginalValue and the "00:39" package Total.
                DateTime dateNine = DateTime.Parse("2021-01-04");
                list.Add(new EmployeeTreatmentViewModel
                {
                    WorkResume = new WorkResumeDto
                    {
                        IdWorkResume = Guid.Parse("bc8298b8-75ad-4aff-bd10-25be4af4f492"),
                        IdEmployee = idEmployee2,
                        Date = dateNine,
                        Day = dateNine.Day,
                        Month = dateNine.Month,
                        Year = dateNine.Year,
                        M1 = ParseTime("04:51", dateNine),
                        M2 = ParseTime("13:30", dateNine),
                        StartOfDay = dateNine.Date,
                        EndOfDay = dateNine.Date.AddDays(1).AddSeconds(-1),
                        MinWorkHours = AppConstants.GetMinimunDate().AddHours(8),
                        EfectiveWorkHours = AppConstants.GetMinimunDate().Add(TimeSpan.FromMinutes(519)),
                        ExtraHoursOriginalValue = AppConstants.GetMinimunDate().Add(TimeSpan.FromMinutes(39)),
                        BackColor = "White",
                        TextColor = "Black",
                        Observations = "Horas Extra",
                        IsNew = false,
                        ExtraHoursAproved = (!pLogic.Parameters.ParametersDto.ApprovalExtraHoursRequired)
                    },
                    HourPackageResume = new HourPackageResumeDto
                    {
                        IdHoursPackageResume = Guid.Parse("772c7315-3659-45fc-bced-8077565f0cc2"),
                        IdEmployee = idEmployee2,
                        Date = dateNine,
                        Day = dateNine.Day,
                        Month = dateNine.Month,
                        Year = dateNine.Year,
                        Total = ParseMinutesFromTime("00:39"),
                        Approved = true,
                        IdTypeHourPackageReal = AppIdentifiers.idTypeHoursPackageRealPackageHours,
                        JustificationByEmployee = true,
                        IsNew = false
                    },
                    Number = 1001,
                    Name = "Ana Sousa",
                    DepartmentName = "Departamento Desenvolvimento Software"
                });
                // Table for the second employee, with the same tuple layout as auxiliarData; rest
                // tuples use Guid.Empty and empty strings. Example: 04:58→13:29 is 511 minutes,
                // and Total "00:31" is 511 − 480.
                var auxiliarData2 = new[]
                {
                    (Date: DateTime.Parse("2021-01-05"), WorkResumeId: Guid.Parse("020df4a3-6440-4381-af84-e1f0e325c964"), HourPackageResumeId: Guid.Parse("be6413f1-957b-4338-8c25-a8f912a85f81"), M1: "04:58", M2: "13:29", ExtraHoursOriginalValue: "02:02", Total: "00:31", IsRest: false),
                    (Date: DateTime.Parse("2021-01-06"), WorkResumeId: Guid.Parse("506cc9ee-a69b-4a2c-b1aa-1d0e7e9299ec"), HourPackageResumeId: Guid.Parse("31ea9d36-3c5e-4be3-82ae-86193ea4da21"), M1: "04:56", M2: "13:30", ExtraHoursOriginalValue: "02:04", Total: "00:34", IsRest: false),
                    (Date: DateTime.Parse("2021-01-07"), WorkResumeId: Guid.Parse("190fd636-a069-4a5f-a8d1-89a78bcbce6b"), HourPackageResumeId: Guid.Parse("314c0304-de93-4c73-bd33-e33a5a29e391"), M1: "04:57", M2: "13:30", ExtraHoursOriginalValue: "02:03", Total: "00:33", IsRest: false),
                    (Date: DateTime.Parse("2021-01-08"), WorkResumeId: Guid.Parse("bea991fc-8df7-4e4a-bb87-c0ab5dbc8cb7"), HourPackageResumeId: Guid.Parse("2f1fb8d3-bebd-4a1a-9867-34e780da72d0"), M1: "04:57", M2: "13:29", ExtraHoursOriginalValue: "02:03", Total: "00:32", IsRest: false),
                    (Date: DateTime.Parse("2021-01-09"), WorkResumeId: Guid.Empty, HourPackageResumeId: Guid.Empty, M1: "", M2: "", ExtraHoursOriginalValue: "", Total: "", IsRest: true),
                    (Date: DateTime.Parse("2021-01-10"), WorkResumeId: Guid.Empty, HourPackageResumeId: Guid.Empty, M1: "", M2: "", ExtraHoursOriginalValue: "", Total: "", IsRest: true),
                    (Date: DateTime.Parse("2021-01-11"), WorkResumeId: Guid.Parse("1f80a70f-d1a8-4796-ada8-ffe7d992f3ea"), HourPackageResumeId: Guid.Parse("9036f983-8526-4810-8bad-21da56802398"), M1: "04:58", M2: "13:31", ExtraHoursOriginalValue: "02:02", Total: "00:33", IsRest: false),
                    (Date: DateTime.Parse("2021-01-12"), WorkResumeId: Guid.Parse("cb2a7fdb-6676-4e82-83a6-78cf77ee440a"), HourPackageResumeId: Guid.Parse("a2a5b1c6-63c5-470b-915d-eb60c96e39d1"), M1: "04:54", M2: "13:29", ExtraHoursOriginalValue: "02:06", Total: "00:35", IsRest: false),
                    (Date: DateTime.Parse("2021-01-13"), WorkResumeId: Guid.Parse("f561aa28-8824-4eee-9fb6-2afce5211066"), HourPackageResumeId: Guid.Parse("aeff5bfe-ba11-4be9-a9a8-4cb733cdf52b"), M1: "04:57", M2: "13:30", ExtraHoursOriginalValue: "02:03", Total: "00:33", IsRest: false),
                    (Date: DateTime.Parse("2021-01-14"), WorkResumeId: Guid.Parse("085036ee-3991-4a94-babc-a9366fd0a8b7"), HourPackageResumeId: Guid.Parse("154411e8-91a6-4300-bf46-33c8e2eaba0a"), M1: "04:57", M2: "13:28", ExtraHoursOriginalValue: "02:03", Total: "00:31", IsRest: false),
                    (Date: DateTime.Parse("2021-01-15"), WorkResumeId: Guid.Parse("1a5bd94b-a520-4011-b0d6-761c3e74e8ea"), HourPackageResumeId: Guid.Parse("4cf2c3f9-38e2-423e-9bcd-090720b5972d"), M1: "05:28", M2: "13:30", ExtraHoursOriginalValue: "01:32", Total: "00:02", IsRest: false),
                    (Date: DateTime.Parse("2021-01-16"), WorkResumeId: Guid.Empty, HourPackageResumeId: Guid.Empty, M1: "", M2: "", ExtraHoursOriginalValue: "", Total: "", IsRest: true),
                    (Date: DateTime.Parse("2021-01-17"), WorkResumeId: Guid.Empty, HourPackageResumeId: Guid.Empty, M1: "", M2: "", ExtraHoursOriginalValue: "", Total: "", IsRest: true),
                    (Date: DateTime.Parse("2021-01-18"), WorkResumeId: Guid.Parse("edad627e-923b-4bff-a7b9-d623d985d6e0"), HourPackageResumeId: Guid.Parse("7974657a-870e-4f7b-940d-850c45505941"), M1: "05:29", M2: "13:59", ExtraHoursOriginalValue: "01:31", Total: "00:30", IsRest: false),
                    (Date: DateTime.Parse("2021-01-19"), WorkResumeId: Guid.Parse("25a15a21-8f59-40ce-ae86-90c312ac01d8"), HourPackageResumeId: Guid.Parse("e151bb00-e13a-4ad6-9852-3801091d5b10"), M1: "04:59", M2: "13:29", ExtraHoursOriginalValue: "02:01", Total: "00:30", IsRest: false)
                };
                // Same conversion as the first employee's loop, but every row gets idEmployee2 and
                // Number 1001.
                foreach (var item2 in auxiliarData2)
                {
                    DateTime date2 = item2.Date;
                    Guid workResumeId2 = item2.WorkResumeId;
                    Guid hourPackageResumeId2 = item2.HourPackageResumeId;
                    string m12 = item2.M1;
                    string m22 = item2.M2;
                    string total2 = item2.Total;
                    bool isRest2 = item2.IsRest;
                    // Rest tuple: adds the second employee's rest-day row and moves on.
                    if (isRest2 == true)
                    {
                        // Rest row for the second employee. The fields match the first employee's
                        // rest rows except for the id and display fields.
                        list.Add(new EmployeeTreatmentViewModel
                        {
                            WorkResume = new WorkResumeDto
                            {
                                IdWorkResume = Guid.Empty,
                                IdEmployee = idEmployee2,
                                Date = date2,
                                Day = date2.Day,
                                Month = date2.Month,
                                Year = date2.Year,
                                BackColor = "DarkGray",
                                TextColor = "Black",
                                IsNew = true,
                                ExtraHoursAproved = (!pLogic.Parameters.ParametersDto.ApprovalExtraHoursRequired)
                            },
                            HourPackageResume = new HourPackageResumeDto
                            {
                                IdEmployee = idEmployee2,
                                Date = date2,
                                Day = date2.Day,
                                Month = date2.Month,
                                Year = date2.Year,
                                Approved = true,
                                IdTypeHourPackageReal = AppIdentifiers.idTypeHoursPackageRealPackageHours,
                                JustificationByEmployee = true,
                                IsNew = true
                            },
                            Number = 1001,
                            Name = "Ana Sousa",
                            DepartmentName = "Departamento Desenvolvimento Software"
                        });
                        // Prevents a second, worked row from being built for the same rest day.
                        continue;
                    }
                    // Worked minutes are again Total + 480. For "00:02" this gives 482, the span
                    // 05:28→13:30.
                    int effectiveMinutes2 = ParseMinutesFromTime(total2) + (8 * 60);
                    // Worked row for the second employee. Apart from the ids and display fields,
                    // it is built field for field like the first employee's worked rows.
                    list.Add(new EmployeeTreatmentViewModel
                    {
                        WorkResume = new WorkResumeDto
                        {
                            IdWorkResume = workResumeId2,
                            IdEmployee = idEmployee2,
                            Date = date2,
                            Day = date2.Day,
                            Month = date2.Month,
                            Year = date2.Year,
                            M1 = ParseTime(m12, date2),
                            M2 = ParseTime(m22, date2),
                            StartOfDay = date2.Date,
                            EndOfDay = date2.Date.AddDays(1).AddSeconds(-1),
                            MinWorkHours = AppConstants.GetMinimunDate().AddHours(8),
                            EfectiveWorkHours = AppConstants.GetMinimunDate().Add(TimeSpan.FromMinutes(effectiveMinutes2)),
                            ExtraHoursOriginalValue = AppConstants.GetMinimunDate().Add(TimeSpan.FromMinutes(ParseMinutesFromTime(total2))),
                            BackColor = "White",
                            TextColor = "Black",
                            Observations = "Horas Extra",
                            IsNew = false,
                            ExtraHoursAproved = (!pLogic.Parameters.ParametersDto.ApprovalExtraHoursRequired)
                        },
                        HourPackageResume = new HourPackageResumeDto
                        {
                            IdHoursPackageResume = hourPackageResumeId2,
                            IdEmployee = idEmployee2,
                            Date = date2,
                            Day = date2.Day,
                            Month = date2.Month,
                            Year = date2.Year,
                            Total = ParseMinutesFromTime(total2),
                            Approved = true,
                            IdTypeHourPackageReal = AppIdentifiers.idTypeHoursPackageRealPackageHours,
                            JustificationByEmployee = true,
                            IsNew = false
                        },
                        Number = 1001,
                        Name = "Ana Sousa",
                        DepartmentName = "Departamento Desenvolvimento Software"
                    });
                }
                // Later days of the first month. Although this table follows the second employee's
                // rows, the loop below writes idEmployee, Number 1000 and the first employee's
                // display fields. After sorting, these rows therefore join the first employee's
                // block. Example: 05:55→14:32 is 517 minutes, and Total "00:37" is 517 − 480.
                var auxiliarData3 = new[]
                {
                    (Date: DateTime.Parse("2021-01-20"), WorkResumeId: Guid.Parse("4a33ec9e-4bbc-490f-a07d-d95041b0ecba"), HourPackageResumeId: Guid.Parse("c02bc948-bab2-478c-b207-9e6bb65e524b"), M1: "04:56", M2: "13:30", ExtraHoursOriginalValue: "02:04", Total: "00:34", IsRest: false),
                    (Date: DateTime.Parse("2021-01-21"), WorkResumeId: Guid.Parse("22ba7515-761b-48aa-b1ba-9b8915fcc860"), HourPackageResumeId: Guid.Parse("f9959f33-d3a0-46c5-a24d-819e87a6173b"), M1: "04:57", M2: "13:30", ExtraHoursOriginalValue: "02:03", Total: "00:33", IsRest: false),
                    (Date: DateTime.Parse("2021-01-22"), WorkResumeId: Guid.Parse("a679a1e6-2569-42cf-9cf5-9fee62bdcd02"), HourPackageResumeId: Guid.Parse("f8d9451f-1bf4-4c7b-90f9-2fe400962f26"), M1: "04:58", M2: "13:31", ExtraHoursOriginalValue: "02:02", Total: "00:33", IsRest: false),
                    (Date: DateTime.Parse("2021-01-23"), WorkResumeId: Guid.Empty, HourPackageResumeId: Guid.Empty, M1: "", M2: "", ExtraHoursOriginalValue: "", Total: "", IsRest: true),
                    (Date: DateTime.Parse("2021-01-24"), WorkResumeId: Guid.Empty, HourPackageResumeId: Guid.Empty, M1: "", M2: "", ExtraHoursOriginalValue: "", Total: "", IsRest: true),
                    (Date: DateTime.Parse("2021-01-25"), WorkResumeId: Guid.Parse("6a37c53f-3edb-4d7a-b222-f4957fee3ac9"), HourPackageResumeId: Guid.Parse("ecdfb428-729a-4ce4-bbed-09868c5f1852"), M1: "05:55", M2: "14:32", ExtraHoursOriginalValue: "01:05", Total: "00:37", IsRest: false),
                    (Date: DateTime.Parse("2021-01-26"), WorkResumeId: Guid.Parse("264b71fc-4a04-4a9d-856a-09471234027e"), HourPackageResumeId: Guid.Parse("9a8f57d3-6f18-4a48-8cf4-92971c3d7443"), M1: "05:56", M2: "14:30", ExtraHoursOriginalValue: "01:04", Total: "00:34", IsRest: false),
                    (Date: DateTime.Parse("2021-01-27"), WorkResumeId: Guid.Parse("cc988d1e-f1a2-4016-9dd9-7919edb9edb4"), HourPackageResumeId: Guid.Parse("e9da66e2-69c2-4e15-927d-d05f2970e53e"), M1: "05:56", M2: "14:36", ExtraHoursOriginalValue: "01:04", Total: "00:40", IsRest: false),
                    (Date: DateTime.Parse("2021-01-28"), WorkResumeId: Guid.Parse("13da3b3d-ced4-4906-9d71-dedb57b65b97"), HourPackageResumeId: Guid.Parse("2745d974-82e8-4ffa-b015-faca1d762cf0"), M1: "05:55", M2: "14:33", ExtraHoursOriginalValue: "01:05", Total: "00:38", IsRest: false),
                    (Date: DateTime.Parse("2021-01-29"), WorkResumeId: Guid.Parse("bfc91e9b-46ee-4fe6-a814-43e3d5ebe5e9"), HourPackageResumeId: Guid.Parse("d6b8986f-a3f1-4099-8215-f76ce3fa4f94"), M1: "04:57", M2: "13:34", ExtraHoursOriginalValue: "02:03", Total: "00:37", IsRest: false),
                    (Date: DateTime.Parse("2021-01-30"), WorkResumeId: Guid.Empty, HourPackageResumeId: Guid.Empty, M1: "", M2: "", ExtraHoursOriginalValue: "", Total: "", IsRest: true),
                    (Date: DateTime.Parse("2021-01-31"), WorkResumeId: Guid.Empty, HourPackageResumeId: Guid.Empty, M1: "", M2: "", ExtraHoursOriginalValue: "", Total: "", IsRest: true)
                };
                // Same shape as the first employee's loop, with the same Total-to-minutes rule.
                foreach (var item3 in auxiliarData3)
                {
                    DateTime date3 = item3.Date;
                    Guid workResumeId3 = item3.WorkResumeId;
                    Guid hourPackageResumeId3 = item3.HourPackageResumeId;
                    string m13 = item3.M1;
                    string m23 = item3.M2;
                    string total3 = item3.Total;
                    bool isRest3 = item3.IsRest;
                    // Rest tuple: adds a rest-day row for the first employee.
                    if (isRest3 == true)
                    {
                        // Rest row written with idEmployee and Number 1000, like the worked rows
                        // of this loop.
                        list.Add(new EmployeeTreatmentViewModel
                        {
                            WorkResume = new WorkResumeDto
                            {
                                IdWorkResume = Guid.Empty,
                                IdEmployee = idEmployee,
                                Date = date3,
                                Day = date3.Day,
                                Month = date3.Month,
                                Year = date3.Year,
                                BackColor = "DarkGray",
                                TextColor = "Black",
                                IsNew = true,
                                ExtraHoursAproved = (!pLogic.Parameters.ParametersDto.ApprovalExtraHoursRequired)
                            },
                            HourPackageResume = new HourPackageResumeDto
                            {
                                IdEmployee = idEmployee,
                                Date = date3,
                                Day = date3.Day,
                                Month = date3.Month,
                                Year = date3.Year,
                                Approved = true,
                                IdTypeHourPackageReal = AppIdentifiers.idTypeHoursPackageRealPackageHours,
                                JustificationByEmployee = true,
                                IsNew = true
                            },
                            Number = 1000,
                            Name = "Pedro Costa",
                            DepartmentName = "Departamento Desenvolvimento Software"
                        });
                        // Keeps a rest tuple from also producing a worked row with minimum-date
                        // punches.
                        continue;
                    }
                    // For Total "00:40" this gives 520 minutes, the span 05:56→14:36.
                    int effectiveMinutes3 = ParseMinutesFromTime(total3) + (8 * 60);
                    // Worked row for the first employee; the durations follow the same
                    // offset-from-minimum-date scheme.
                    list.Add(new EmployeeTreatmentViewModel
                    {
                        WorkResume = new WorkResumeDto
                        {
                            IdWorkResume = workResumeId3,
                            IdEmployee = idEmployee,
                            Date = date3,
                            Day = date3.Day,
                            Month = date3.Month,
                            Year = date3.Year,
                            M1 = ParseTime(m13, date3),
                            M2 = ParseTime(m23, date3),
                            StartOfDay = date3.Date,
                            EndOfDay = date3.Date.AddDays(1).AddSeconds(-1),
                            MinWorkHours = AppConstants.GetMinimunDate().AddHours(8),
                            EfectiveWorkHours = AppConstants.GetMinimunDate().Add(TimeSpan.FromMinutes(effectiveMinutes3)),
                            ExtraHoursOriginalValue = AppConstants.GetMinimunDate().Add(TimeSpan.FromMinutes(ParseMinutesFromTime(total3))),
                            BackColor = "White",
                            TextColor = "Black",
                            Observations = "Horas Extra",
                            IsNew = false,
                            ExtraHoursAproved = (!pLogic.Parameters.ParametersDto.ApprovalExtraHoursRequired)
                        },
                        HourPackageResume = new HourPackageResumeDto
                        {
                            IdHoursPackageResume = hourPackageResumeId3,
                            IdEmployee = idEmployee,
                            Date = date3,
                            Day = date3.Day,
                            Month = date3.Month,
                            Year = date3.Year,
                            Total = ParseMinutesFromTime(total3),
                            Approved = true,
                            IdTypeHourPackageReal = AppIdentifiers.idTypeHoursPackageRealPackageHours,
                            JustificationByEmployee = true,
                            IsNew = false,
                        },
                        Number = 1000,
                        Name = "Pedro Costa",
                        DepartmentName = "Departamento Desenvolvimento Software"
                    });
                }
                // Five Baixa Médica rows for the first employee, on days 1 to 5 of the next month.
                // The nested conditionals pick fixed ids per index, and index 5 reaches the final
                // fallback Guid. MinWorkHours is eight hours because index <= 5 holds on each
                // pass. EfectiveWorkHours is the bare minimum date, i.e. zero worked minutes,
                // matching the "08:00" in the observation.
                for (int index = 1; index <= 5; index++)
                {
                    // The D2 format pads the index to two digits, so index 3 yields the day text
                    // "03" and the string stays in yyyy-MM-dd form.
                    DateTime date = DateTime.Parse($"2021-02-{index:D2}");
                    list.Add(new EmployeeTreatmentViewModel
                    {
                        WorkResume = new WorkResumeDto
                        {
                            IdWorkResume = (index == 4 ? Guid.Parse("d0b0b06f-a8d6-49ed-bd65-fd419840478f") :
                                           (index == 3 ? Guid.Parse("cbd94c9a-0cdd-445f-b4ad-080dd5bb5a17") : 
                                           (index == 2 ? Guid.Parse("7cb03027-efd2-48af-8a20-090ea9b5b4c2") : 
                                           (index == 1 ? Guid.Parse("e6f3960c-1f4c-4a88-844b-e96e69ba86e1") : Guid.Parse("6e51b022-1780-492b-bc53-396165b5c4f8")) ) )),
                            IdEmployee = idEmployee,
                            Date = date,
                            Day = date.Day,
                            Month = date.Month,
                            Year = date.Year,
                            BackColor = "#8080FF",
                            TextColor = "#FF8000",
                            Observations = "Baixa Médica - 08:00",
                            AbsenceDescription = "Baixa Médica - 08:00",
                            MinWorkHours = (index <= 5 ? AppConstants.GetMinimunDate().AddHours(8) : AppConstants.GetMinimunDate()),
                            EfectiveWorkHours = AppConstants.GetMinimunDate(),
                            IsNew = false,
                            ExtraHoursAproved = (!pLogic.Parameters.ParametersDto.ApprovalExtraHoursRequired)
                        },
                        HourPackageResume = new HourPackageResumeDto
                        {
                            IdHoursPackageResume = (index == 4 ? Guid.Parse("d0d93780-e1bc-4a6d-bbdd-29e3c98189fa") :
                                                   (index == 3 ? Guid.Parse("0ea276dc-19df-4e2c-afb4-6998dbca6396") :
                                                   (index == 2 ? Guid.Parse("7c13f236-0646-4151-8884-67cbc3bb3170") :
                                                   (index == 1 ? Guid.Parse("da3e4916-f395-4078-b45b-0f219cd466ae") : Guid.Parse("cef0a00d-2c18-446b-9d14-24c455481e8f")) ) )),
                            IdEmployee = idEmployee,
                            Date = date,
                            Day = date.Day,
                            Month = date.Month,
                            Year = date.Year,
                            Total = 0,
                            Approved = true,
                            IdTypeHourPackageReal = AppIdentifiers.idTypeHoursPackageRealPackageHours,
                            JustificationByEmployee = true,
                            IsNew = false
                        },
                        Number = 1000,
                        Name = "Pedro Costa",
                        DepartmentName = "Departamento Desenvolvimento Software"
                    });
                }
                // Two Baixa Médica rows with "00:00" in the text. Unlike days 1 to 5, they set
                // neither MinWorkHours nor EfectiveWorkHours, so both keep the DTO's initial
                // values. Index 6 takes the first id of each pair and index 7 the second.
                for (int index = 6; index <= 7; index++)
                {
                    DateTime date = DateTime.Parse($"2021-02-{index:D2}");
                    list.Add(new EmployeeTreatmentViewModel
                    {
                        WorkResume = new WorkResumeDto
                        {
                            IdWorkResume = (index == 6 ? Guid.Parse("a04f38a3-f421-4c1b-9cd8-425e1a819fcc") : Guid.Parse("3dde91d7-6e40-4ea3-a0a1-41f5e8366e50")),
                            IdEmployee = idEmployee,
                            Date = date,
                            Day = date.Day,
                            Month = date.Month,
                            Year = date.Year,
                            BackColor = "#8080FF",
                            TextColor = "#FF8000",
                            Observations = "Baixa Médica - 00:00",
                            AbsenceDescription = "Baixa Médica - 00:00",
                            IsNew = false,
                            ExtraHoursAproved = (!pLogic.Parameters.ParametersDto.ApprovalExtraHoursRequired)
                        },
                        HourPackageResume = new HourPackageResumeDto
                        {
                            IdHoursPackageResume = (index == 6 ? Guid.Parse("60f6c94c-2973-484f-ab28-a47b1684914f") : Guid.Parse("7abd74a4-2d0e-473e-85fe-121eeffdcbcc")),
                            IdEmployee = idEmployee,
                            Date = date,
                            Day = date.Day,
                            Month = date.Month,
                            Year = date.Year,
                            Total = 0,
                            Approved = true,
                            IdTypeHourPackageReal = AppIdentifiers.idTypeHoursPackageRealPackageHours,
                            JustificationByEmployee = true,
                            IsNew = false
                        },
                        Number = 1000,
                        Name = "Pedro Costa",
                        DepartmentName = "Departamento Desenvolvimento Software"
                    });
                }
                // Two more Baixa Médica rows with eight required hours and zero effective hours,
                // the same duration pattern as days 1 to 5. Index 8 takes the first id of each
                // pair and index 9 the second.
                for (int index = 8; index <= 9; index++)
                {
                    // Same padded date text as the earlier loops; index 8 yields "08".
                    DateTime date = DateTime.Parse($"2021-02-{index:D2}");
                    list.Add(new EmployeeTreatmentViewModel
                    {
                        WorkResume = new WorkResumeDto
                        {
                            IdWorkResume = (index == 8 ? Guid.Parse("f6e88954-9ec3-4c12-a5f3-e3086e993f3f") : Guid.Parse("964584f4-9dec-4e83-8b80-92d86ec96bf5")),
                            IdEmployee = idEmployee,
                            Date = date,
                            Day = date.Day,
                            Month = date.Month,
                            Year = date.Year,
                            BackColor = "#8080FF",
                            TextColor = "#FF8000",
                            Observations = "Baixa Médica - 08:00",
                            AbsenceDescription = "Baixa Médica - 08:00",
                            MinWorkHours = AppConstants.GetMinimunDate().AddHours(8),
                            EfectiveWorkHours = AppConstants.GetMinimunDate(),
                            IsNew = false,
                            ExtraHoursAproved = (!pLogic.Parameters.ParametersDto.ApprovalExtraHoursRequired)
                        },
                        HourPackageResume = new HourPackageResumeDto
                        {
                            IdHoursPackageResume = (index == 8 ? Guid.Parse("acb95c4b-c1c7-49fc-b14c-8f1029e00dad") : Guid.Parse("51f204c2-e918-49be-b9bc-f686069cbdb0")),
                            IdEmployee = idEmployee,
                            Date = date,
                            Day = date.Day,
                            Month = date.Month,
                            Year = date.Year,
                            Total = 0,
                            Approved = true,
                            IdTypeHourPackageReal = AppIdentifiers.idTypeHoursPackageRealPackageHours,
                            JustificationByEmployee = true,
                            IsNew = false
                        },
                        Number = 1000,
                        Name = "Pedro Costa",
                        DepartmentName = "Departamento Desenvolvimento Software"
                    });
                }
                // Banco de Horas day: eight required hours, zero effective hours and a package
                // Total of 0. It uses its own yellow "#FFFF00" background and "#400000" text.
                DateTime dateTen = DateTime.Parse("2021-02-10");
                list.Add(new EmployeeTreatmentViewModel
                {
                    WorkResume = new WorkResumeDto
                    {
                        IdWorkResume = Guid.Parse("854f8237-0694-4dd7-baf0-44b46676b2a3"),
                        IdEmployee = idEmployee,
                        Date = dateTen,
                        Day = dateTen.Day,
                        Month = dateTen.Month,
                        Year = dateTen.Year,
                        BackColor = "#FFFF00",
                        TextColor = "#400000",
                        Observations = "Banco de Horas - 08:00",
                        AbsenceDescription = "Banco de Horas - 08:00",
                        MinWorkHours = AppConstants.GetMinimunDate().AddHours(8),
                        EfectiveWorkHours = AppConstants.GetMinimunDate(),
                        IsNew = false,
                        ExtraHoursAproved = (!pLogic.Parameters.ParametersDto.ApprovalExtraHoursRequired)
                    },
                    HourPackageResume = new HourPackageResumeDto
                    {
                        IdHoursPackageResume = Guid.Parse("0ed4f6fe-2c85-43e6-9669-0b7adc30174c"),
                        IdEmployee = idEmployee,
                        Date = dateTen,
                        Day = dateTen.Day,
                        Month = dateTen.Month,
                        Year = dateTen.Year,
                        Total = 0,
                        Approved = true,
                        IdTypeHourPackageReal = AppIdentifiers.idTypeHoursPackageRealPackageHours,
                        JustificationByEmployee = true,
                        IsNew = false
                    },
                    Number = 1000,
                    Name = "Pedro Costa",
                    DepartmentName = "Departamento Desenvolvimento Software"
                });
                // Eight punches as four pairs: 05:56→09:38 is 222 minutes, 10:14→14:32 is 258,
                // 18:00→18:30 is 30 and 19:00→20:00 is 60. Together they make 570, the
                // EfectiveWorkHours value. The extra-hour and package figures are set
                // independently: ExtraHoursOriginalValue holds 30 minutes, and Total parses
                // "01:30" to 90.
                DateTime dateEleven = DateTime.Parse("2021-02-11");
                list.Add(new EmployeeTreatmentViewModel
                {
                    WorkResume = new WorkResumeDto
                    {
                        IdWorkResume = Guid.Parse("1bf8e17a-2de5-4dde-8a86-59186c4ccde9"),
                        IdEmployee = idEmployee,
                        Date = dateEleven,
                        Day = dateEleven.Day,
                        Month = dateEleven.Month,
                        Year = dateEleven.Year,
                        M1 = ParseTime("05:56", dateEleven),
                        M2 = ParseTime("09:38", dateEleven),
                        M3 = ParseTime("10:14", dateEleven),
                        M4 = ParseTime("14:32", dateEleven),
                        M5 = ParseTime("18:00", dateEleven),
                        M6 = ParseTime("18:30", dateEleven),
                        M7 = ParseTime("19:00", dateEleven),
                        M8 = ParseTime("20:00", dateEleven),
                        StartOfDay = dateEleven.Date,
                        EndOfDay = dateEleven.Date.AddDays(1).AddSeconds(-1),
                        MinWorkHours = AppConstants.GetMinimunDate().AddHours(8),
                        EfectiveWorkHours = AppConstants.GetMinimunDate().Add(TimeSpan.FromMinutes(570)),
                        ExtraHoursOriginalValue = AppConstants.GetMinimunDate().Add(TimeSpan.FromMinutes(30)),
                        BackColor = "White",
                        TextColor = "Black",
                        Observations = "Horas Extra",
                        IsNew = false,
                        ExtraHoursAproved = (!pLogic.Parameters.ParametersDto.ApprovalExtraHoursRequired)
                    },
                    HourPackageResume = new HourPackageResumeDto
                    {
                        IdHoursPackageResume = Guid.Parse("ca1844b4-7e19-48b2-8cff-ae1ed531dc3d"),
                        IdEmployee = idEmployee,
                        Date = dateEleven,
                        Day = dateEleven.Day,
                        Month = dateEleven.Month,
                        Year = dateEleven.Year,
                        Total = ParseMinutesFromTime("01:30"),
                        Approved = true,
                        IdTypeHourPackageReal = AppIdentifiers.idTypeHoursPackageRealPackageHours,
                        JustificationByEmployee = true,
                        IsNew = false
                    },
                    Number = 1000,
                    Name = "Pedro Costa",
                    DepartmentName = "Departamento Desenvolvimento Software"
                });
                // Another eight-punch day. EfectiveWorkHours (683), ExtraHoursOriginalValue (203 =
                // 683 − 480) and the 120-minute Total are given as literals, not computed from the
                // punches.
                DateTime dateTwelve = DateTime.Parse("2021-02-12");
                list.Add(new EmployeeTreatmentViewModel
                {
                    WorkResume = new WorkResumeDto
                    {
                        IdWorkResume = Guid.Parse("17ca415c-3449-4054-abcc-2f95c47ffa7c"),
                        IdEmployee = idEmployee,
                        Date = dateTwelve,
                        Day = dateTwelve.Day,
                        Month = dateTwelve.Month,
                        Year = dateTwelve.Year,
                        M1 = ParseTime("05:00", dateTwelve),
                        M2 = ParseTime("09:19", dateTwelve),
                        M3 = ParseTime("09:56", dateTwelve),
                        M4 = ParseTime("14:00", dateTwelve),
                        M5 = ParseTime("18:00", dateTwelve),
                        M6 = ParseTime("19:00", dateTwelve),
                        M7 = ParseTime("22:00", dateTwelve),
                        M8 = ParseTime("23:00", dateTwelve),
                        StartOfDay = dateTwelve.Date,
                        EndOfDay = dateTwelve.Date.AddDays(1).AddSeconds(-1),
                        MinWorkHours = AppConstants.GetMinimunDate().AddHours(8),
                        EfectiveWorkHours = AppConstants.GetMinimunDate().Add(TimeSpan.FromMinutes(683)),
                        ExtraHoursOriginalValue = AppConstants.GetMinimunDate().Add(TimeSpan.FromMinutes(203)),
                        BackColor = "White",
                        TextColor = "Black",
                        Observations = "Horas Extra",
                        IsNew = false,
                        ExtraHoursAproved = (!pLogic.Parameters.ParametersDto.ApprovalExtraHoursRequired)
                    },
                    HourPackageResume = new HourPackageResumeDto
                    {
                        IdHoursPackageResume = Guid.Parse("77f414cb-f561-419c-8262-7ab79b46f8ca"),
                        IdEmployee = idEmployee,
                        Date = dateTwelve,
                        Day = dateTwelve.Day,
                        Month = dateTwelve.Month,
                        Year = dateTwelve.Year,
                        Total = ParseMinutesFromTime("02:00"),
                        Approved = true,
                        IdTypeHourPackageReal = AppIdentifiers.idTypeHoursPackageRealPackageHours,
                        JustificationByEmployee = true,
                        IsNew = false
                    },
                    Number = 1000,
                    Name = "Pedro Costa",
                    DepartmentName = "Departamento Desenvolvimento Software"
                });
                // Two rest days for the first employee, with the same fields as the tuple-driven
                // rest rows.
                for (int index = 13; index <= 14; index++)
                {
                    // Index 13 and 14 become the day texts "13" and "14"; no padding is needed at
                    // two digits.
                    DateTime date = DateTime.Parse($"2021-02-{index:D2}");
                    list.Add(new EmployeeTreatmentViewModel
                    {
                        WorkResume = new WorkResumeDto
                        {
                            IdWorkResume = Guid.Empty,
                            IdEmployee = idEmployee,
                            Date = date,
                            Day = date.Day,
                            Month = date.Month,
                            Year = date.Year,
                            BackColor = "DarkGray",
                            TextColor = "Black",
                            IsNew = true,
                            ExtraHoursAproved = (!pLogic.Parameters.ParametersDto.ApprovalExtraHoursRequired)
                        },
                        HourPackageResume = new HourPackageResumeDto
                        {
                            IdEmployee = idEmployee,
                            Date = date,
                            Day = date.Day,
                            Month = date.Month,
                            Year = date.Year,
                            Approved = true,
                            IdTypeHourPackageReal = AppIdentifiers.idTypeHoursPackageRealPackageHours,
                            JustificationByEmployee = true,
                            IsNew = true
                        },
                        Number = 1000,
                        Name = "Pedro Costa",
                        DepartmentName = "Departamento Desenvolvimento Software"
                    });
                }
                // Férias row: orange "#FF8000" background, no punches and no durations, an
                // existing id and a package Total of 0.
                DateTime dateFifteen = DateTime.Parse("2021-02-15");
                list.Add(new EmployeeTreatmentViewModel
                {
                    WorkResume = new WorkResumeDto
                    {
                        IdWorkResume = Guid.Parse("01ad8d1f-cffc-4ada-b150-17ab4b38a58f"),
                        IdEmployee = idEmployee,
                        Date = dateFifteen,
                        Day = dateFifteen.Day,
                        Month = dateFifteen.Month,
                        Year = dateFifteen.Year,
                        BackColor = "#FF8000",
                        TextColor = "#000000",
                        Observations = "Férias",
                        AbsenceDescription = "Férias",
                        IsNew = false,
                        ExtraHoursAproved = (!pLogic.Parameters.ParametersDto.ApprovalExtraHoursRequired)
                    },
                    HourPackageResume = new HourPackageResumeDto
                    {
                        IdHoursPackageResume = Guid.Parse("6da8ad1c-6dd5-44d2-becd-264438c694a7"),
                        IdEmployee = idEmployee,
                        Date = dateFifteen,
                        Day = dateFifteen.Day,
                        Month = dateFifteen.Month,
                        Year = dateFifteen.Year,
                        Total = 0,
                        Approved = true,
                        IdTypeHourPackageReal = AppIdentifiers.idTypeHoursPackageRealPackageHours,
                        JustificationByEmployee = true,
                        IsNew = false
                    },
                    Number = 1000,
                    Name = "Pedro Costa",
                    DepartmentName = "Departamento Desenvolvimento Software"
                });
                // Holiday row in the later month. Like the first holiday row, it has no id, IsNew
                // is true, and it uses the same colour pair.
                DateTime dateSixteen = DateTime.Parse("2021-02-16");
                list.Add(new EmployeeTreatmentViewModel
                {
                    WorkResume = new WorkResumeDto
                    {
                        IdWorkResume = Guid.Empty,
                        IdEmployee = idEmployee,
                        Date = dateSixteen,
                        Day = dateSixteen.Day,
                        Month = dateSixteen.Month,
                        Year = dateSixteen.Year,
                        BackColor = "#FF00FF",
                        TextColor = "#000080",
                        Observations = "- Feriado",
                        IsNew = true,
                        ExtraHoursAproved = (!pLogic.Parameters.ParametersDto.ApprovalExtraHoursRequired)
                    },
                    HourPackageResume = new HourPackageResumeDto
                    {
                        IdEmployee = idEmployee,
                        Date = dateSixteen,
                        Day = dateSixteen.Day,
                        Month = dateSixteen.Month,
                        Year = dateSixteen.Year,
                        Approved = true,
                        IdTypeHourPackageReal = AppIdentifiers.idTypeHoursPackageRealPackageHours,
                        JustificationByEmployee = true,
                        IsNew = true
                    },
                    Number = 1000,
                    Name = "Pedro Costa",
                    DepartmentName = "Departamento Desenvolvimento Software"
                });
                // Six punches: 04:59→09:18 is 259 minutes, 09:52→13:29 is 217 and 14:00→18:00 is
                // 240, a total of 716. ExtraHoursOriginalValue is 716 − 480 = 236. The package
                // Total is an independent 120, from "02:00".
                DateTime dateSeventeen = DateTime.Parse("2021-02-17");
                list.Add(new EmployeeTreatmentViewModel
                {
                    WorkResume = new WorkResumeDto
                    {
                        IdWorkResume = Guid.Parse("834ed61d-f723-4287-a042-1f061694c048"),
                        IdEmployee = idEmployee,
                        Date = dateSeventeen,
                        Day = dateSeventeen.Day,
                        Month = dateSeventeen.Month,
                        Year = dateSeventeen.Year,
                        M1 = ParseTime("04:59", dateSeventeen),
                        M2 = ParseTime("09:18", dateSeventeen),
                        M3 = ParseTime("09:52", dateSeventeen),
                        M4 = ParseTime("13:29", dateSeventeen),
                        M5 = ParseTime("14:00", dateSeventeen),
                        M6 = ParseTime("18:00", dateSeventeen),
                        StartOfDay = dateSeventeen.Date,
                        EndOfDay = dateSeventeen.Date.AddDays(1).AddSeconds(-1),
                        MinWorkHours = AppConstants.GetMinimunDate().AddHours(8),
                        EfectiveWorkHours = AppConstants.GetMinimunDate().Add(TimeSpan.FromMinutes(716)),
                        ExtraHoursOriginalValue = AppConstants.GetMinimunDate().Add(TimeSpan.FromMinutes(236)),
                        BackColor = "White",
                        TextColor = "Black",
                        Observations = "Horas Extra",
                        IsNew = false,
                        ExtraHoursAproved = (!pLogic.Parameters.ParametersDto.ApprovalExtraHoursRequired)
                    },
                    HourPackageResume = new HourPackageResumeDto
                    {
                        IdHoursPackageResume = Guid.Parse("f91cdaa1-ba66-4420-9650-e71242fed93d"),
                        IdEmployee = idEmployee,
                        Date = dateSeventeen,
                        Day = dateSeventeen.Day,
                        Month = dateSeventeen.Month,
                        Year = dateSeventeen.Year,
                        Total = ParseMinutesFromTime("02:00"),
                        Approved = true,
                        IdTypeHourPackageReal = AppIdentifiers.idTypeHoursPackageRealPackageHours,
                        JustificationByEmployee = true,
                        IsNew = false
                    },
                    Number = 1000,
                    Name = "Pedro Costa",
                    DepartmentName = "Departamento Desenvolvimento Software"
                });
                // Absence days for the first employee, each with two punch pairs. TimeDifference
                // is a nested tuple of the observation text and the worked minutes. Example:
                // 04:58→09:54 is 296 and 10:30→13:30 is 180, together 476; 480 − 476 = 4 is the
                // "00:04" in the text. Rest tuples hold Guid.Empty, empty punches and ("", 0).
                var auxiliarData4 = new[]
                {
                    (Date: DateTime.Parse("2021-02-18"), WorkResumeId: Guid.Parse("b02a73b2-eb2a-47e4-8346-bbb41acc9e86"), HourPackageResumeId: Guid.Parse("7d1a6a1f-3c56-4acb-8ddc-56e77b777c1d"), M1: "04:58", M2: "09:54", M3: "10:30", M4: "13:30", TimeDifference: ("Falta Injustificada - 00:04", 476)),
                    (Date: DateTime.Parse("2021-02-19"), WorkResumeId: Guid.Parse("819df0d3-d4e0-4b4d-9b96-8c54f38f9dd7"), HourPackageResumeId: Guid.Parse("2c0e5f74-190c-4a28-9201-37d7aa11450b"), M1: "04:59", M2: "09:17", M3: "09:53", M4: "13:30", TimeDifference: ("Falta Injustificada - 00:05", 475)),
                    (Date: DateTime.Parse("2021-02-20"), WorkResumeId: Guid.Empty, HourPackageResumeId: Guid.Empty, M1: "", M2: "", M3: "", M4: "", TimeDifference: ("", 0)),
                    (Date: DateTime.Parse("2021-02-21"), WorkResumeId: Guid.Empty, HourPackageResumeId: Guid.Empty, M1: "", M2: "", M3: "", M4: "", TimeDifference: ("", 0)),
                    (Date: DateTime.Parse("2021-02-22"), WorkResumeId: Guid.Parse("49e4ecfe-d962-456c-9370-91f606972d9d"), HourPackageResumeId: Guid.Parse("e4266a9d-447f-4335-999e-4d42207e14b0"), M1: "04:57", M2: "09:16", M3: "09:52", M4: "13:31", TimeDifference: ("Falta Injustificada - 00:02", 478)),
                    (Date: DateTime.Parse("2021-02-23"), WorkResumeId: Guid.Parse("519ef0b3-1bf5-4d1f-9e15-936adb4440dc"), HourPackageResumeId: Guid.Parse("b99fafe7-62cd-42c9-8091-bff834607404"), M1: "04:59", M2: "09:48", M3: "10:21", M4: "13:31", TimeDifference: ("Falta Injustificada - 00:01", 479)),
                    (Date: DateTime.Parse("2021-02-24"), WorkResumeId: Guid.Parse("c2480e05-6780-4edb-bd3b-089cbf31d311"), HourPackageResumeId: Guid.Parse("d0e13d40-a922-4222-b259-c1cb406e2a03"), M1: "04:58", M2: "09:23", M3: "09:59", M4: "13:31", TimeDifference: ("Falta Injustificada - 00:03", 477)),
                    (Date: DateTime.Parse("2021-02-25"), WorkResumeId: Guid.Parse("dad29aad-3e48-43dd-92df-f8f4ca51aa25"), HourPackageResumeId: Guid.Parse("71523193-c7f6-43c8-961c-7df5a16da0ad"), M1: "04:58", M2: "09:17", M3: "09:52", M4: "13:30", TimeDifference: ("Falta Injustificada - 00:03", 477)),
                    (Date: DateTime.Parse("2021-02-26"), WorkResumeId: Guid.Parse("07bc38cd-055d-4c85-ad5d-7701251dc210"), HourPackageResumeId: Guid.Parse("582a7863-867c-4790-8e33-e566feae69cb"), M1: "04:58", M2: "09:36", M3: "10:10", M4: "13:30", TimeDifference: ("Falta Injustificada - 00:02", 478)),
                };
                // Each tuple yields one row. The worked minutes come from the tuple's MinutesDiff,
                // not from the punch strings, so editing a punch does not change
                // EfectiveWorkHours.
                foreach (var item4 in auxiliarData4)
                {
                    DateTime date = item4.Date;
                    Guid workResumeId = item4.WorkResumeId;
                    Guid hourPackageResumeId = item4.HourPackageResumeId;
                    string m1 = item4.M1;
                    string m2 = item4.M2;
                    string m3 = item4.M3;
                    string m4 = item4.M4;
                    (string Reason, int
                     MinutesDiff) timeDifference = item4.TimeDifference;
                    // A tuple counts as rest only when both its id is empty and it has no first
                    // punch. A tuple with an empty id but punches falls through and becomes an
                    // absence row with Guid.Empty as its id.
                    if (workResumeId == Guid.Empty && string.IsNullOrEmpty(m1))
                    {
                        // Rest row for the first employee, with the same fields as the other rest
                        // rows.
                        list.Add(new EmployeeTreatmentViewModel
                        {
                            WorkResume = new WorkResumeDto
                            {
                                IdWorkResume = Guid.Empty,
                                IdEmployee = idEmployee,
                                Date = date,
                                Day = date.Day,
                                Month = date.Month,
                                Year = date.Year,
                                BackColor = "DarkGray",
                                TextColor = "Black",
                                IsNew = true,
                                ExtraHoursAproved = (!pLogic.Parameters.ParametersDto.ApprovalExtraHoursRequired)
                            },
                            HourPackageResume = new HourPackageResumeDto
                            {
                                IdEmployee = idEmployee,
                                Date = date,
                                Day = date.Day,
                                Month = date.Month,
                                Year = date.Year,
                                Approved = true,
                                IdTypeHourPackageReal = AppIdentifiers.idTypeHoursPackageRealPackageHours,
                                JustificationByEmployee = true,
                                IsNew = true
                            },
                            Number = 1000,
                            Name = "Pedro Costa",
                            DepartmentName = "Departamento Desenvolvimento Software"
                        });
                        // Without this, the rest tuple would also pass through ParseTime and
                        // produce a second row for the day.
                        continue;
                    }
                    // Absence row. All four punches are parsed, the colours are red "#FF0000" on
                    // black, the reason text goes to both Observations and AbsenceDescription, and
                    // the package Total is 0. EfectiveWorkHours is the tuple's minutes as an
                    // offset from the minimum date, e.g. 476 gives the base plus 7:56.
                    list.Add(new EmployeeTreatmentViewModel
                    {
                        WorkResume = new WorkResumeDto
                        {
                            IdWorkResume = workResumeId,
                            IdEmployee = idEmployee,
                            Date = date,
                            Day = date.Day,
                            Month = date.Month,
                            Year = date.Year,
                            M1 = ParseTime(m1, date),
                            M2 = ParseTime(m2, date),
                            M3 = ParseTime(m3, date),
                            M4 = ParseTime(m4, date),
                            StartOfDay = date.Date,
                            EndOfDay = date.Date.AddDays(1).AddSeconds(-1),
                            MinWorkHours = AppConstants.GetMinimunDate().AddHours(8),
                            EfectiveWorkHours = AppConstants.GetMinimunDate().Add(TimeSpan.FromMinutes(timeDifference.MinutesDiff)),
                            BackColor = "#FF0000",
                            TextColor = "#000000",
                            Observations = timeDifference.Reason,
                            AbsenceDescription = timeDifference.Reason,
                            IsNew = false,
                            ExtraHoursAproved = (!pLogic.Parameters.ParametersDto.ApprovalExtraHoursRequired)
                        },
                        HourPackageResume = new HourPackageResumeDto
                        {
                            IdHoursPackageResume = hourPackageResumeId,
                            IdEmployee = idEmployee,
                            Date = date,
                            Day = date.Day,
                            Month = date.Month,
                            Year = date.Year,
                            Total = 0,
                            Approved = true,
                            IdTypeHourPackageReal = AppIdentifiers.idTypeHoursPackageRealPackageHours,
                            JustificationByEmployee = true,
                            IsNew = false,
                        },
                        Number = 1000,
                        Name = "Pedro Costa",
                        DepartmentName = "Departamento Desenvolvimento Software"
                    });
                }
                // Rest rows for the last two days of the later month, for the first employee.
                for (int index = 27; index <= 28; index++)
                {
                    DateTime date = DateTime.Parse($"2021-02-{index:D2}");
                    list.Add(new EmployeeTreatmentViewModel
                    {
                        WorkResume = new WorkResumeDto
                        {
                            IdWorkResume = Guid.Empty,
                            IdEmployee = idEmployee,
                            Date = date,
                            Day = date.Day,
                            Month = date.Month,
                            Year = date.Year,
                            BackColor = "DarkGray",
                            TextColor = "Black",
                            IsNew = true,
                            ExtraHoursAproved = (!pLogic.Parameters.ParametersDto.ApprovalExtraHoursRequired)
                        },
                        HourPackageResume = new HourPackageResumeDto
                        {
                            IdEmployee = idEmployee,
                            Date = date,
                            Day = date.Day,
                            Month = date.Month,
                            Year = date.Year,
                            Approved = true,
                            IdTypeHourPackageReal = AppIdentifiers.idTypeHoursPackageRealPackageHours,
                            JustificationByEmployee = true,
                            IsNew = true
                        },
                        Number = 1000,
                        Name = "Pedro Costa",
                        DepartmentName = "Departamento Desenvolvimento Software"
                    });
                }
                // Two extra worked days for the second employee, written with idEmployee2 and
                // Number 1001. Example: 04:56→13:29 is 513 minutes, and Total "00:33" is 513 −
                // 480. The loop below does not read IsRest, so any tuple added here, even one
                // flagged as rest, becomes a worked row.
                var auxiliarData5 = new[]
                {
                    (Date: DateTime.Parse("2021-01-20"), WorkResumeId: Guid.Parse("f669fe3e-b114-469b-aada-83b2ef81ac8d"), HourPackageResumeId: Guid.Parse("d6be4d7a-81c3-4861-9b99-028166525ecd"), M1: "04:56", M2: "13:29", ExtraHoursOriginalValue: "02:04", Total: "00:33", IsRest: false),
                    (Date: DateTime.Parse("2021-01-21"), WorkResumeId: Guid.Parse("4c8e3e61-211e-435c-92aa-8549a3f29716"), HourPackageResumeId: Guid.Parse("cd658242-c258-4e89-a7e2-abd6ae6e0cb3"), M1: "04:56", M2: "13:29", ExtraHoursOriginalValue: "02:04", Total: "00:33", IsRest: false),
                };
                // Worked-row conversion for the second employee, with the same formulas as the
                // earlier loops.
                foreach (var item5 in auxiliarData5)
                {
                    DateTime date = item5.Date;
                    Guid workResumeId = item5.WorkResumeId;
                    Guid hourPackageResumeId = item5.HourPackageResumeId;
                    string m1 = item5.M1;
                    string m2 = item5.M2;
                    string total = item5.Total;
                    // Total + 480 again; "00:33" gives 513.
                    int effectiveMinutes = ParseMinutesFromTime(total) + (8 * 60);
                    // Worked row carrying idEmployee2 and Number 1001, so after sorting it lands
                    // in the second employee's block.
                    list.Add(new EmployeeTreatmentViewModel
                    {
                        WorkResume = new WorkResumeDto
                        {
                            IdWorkResume = workResumeId,
                            IdEmployee = idEmployee2,
                            Date = date,
                            Day = date.Day,
                            Month = date.Month,
                            Year = date.Year,
                            M1 = ParseTime(m1, date),
                            M2 = ParseTime(m2, date),
                            StartOfDay = date.Date,
                            EndOfDay = date.Date.AddDays(1).AddSeconds(-1),
                            MinWorkHours = AppConstants.GetMinimunDate().AddHours(8),
                            EfectiveWorkHours = AppConstants.GetMinimunDate().Add(TimeSpan.FromMinutes(effectiveMinutes)),
                            ExtraHoursOriginalValue = AppConstants.GetMinimunDate().Add(TimeSpan.FromMinutes(ParseMinutesFromTime(total))),
                            BackColor = "White",
                            TextColor = "Black",
                            Observations = "Horas Extra",
                            IsNew = false,
                            ExtraHoursAproved = (!pLogic.Parameters.ParametersDto.ApprovalExtraHoursRequired)
                        },
                        HourPackageResume = new HourPackageResumeDto
                        {
                            IdHoursPackageResume = hourPackageResumeId,
                            IdEmployee = idEmployee2,
                            Date = date,
                            Day = date.Day,
                            Month = date.Month,
                            Year = date.Year,
                            Total = ParseMinutesFromTime(total),
                            Approved = true,
                            IdTypeHourPackageReal = AppIdentifiers.idTypeHoursPackageRealPackageHours,
                            JustificationByEmployee = true,
                            IsNew = false
                        },
                        Number = 1001,
                        Name = "Ana Sousa",
                        DepartmentName = "Departamento Desenvolvimento Software"
                    });
                }
                // Ten days, index 22 to 31 of the first month, for the second employee. Non-rest
                // days become "Assistencia a filhos" absences with MistyRose and "#00FFFF"
                // colours; rest days get DarkGray and Black with blank texts. Each index, rest or
                // not, receives its own fixed ids from the nested conditionals, with index 31
                // taking the final fallback. IsNew follows isRest on both parts. Example: index 25
                // is not rest, so it gets MistyRose and "... - 08:00".
                for (int index = 22; index <= 31; index++)
                {
                    DateTime date = DateTime.Parse($"2021-01-{index:D2}");
                    // Hard-coded rest indexes: 23, 24, 30 and 31 are rest, and any other index in
                    // the range is an absence day.
                    bool
                        isRest = (index == 23 || index == 24 || index == 30 || index == 31);
                    // Unlike the other rest rows, rest indexes here still carry ids, while IsNew
                    // is true for them.
                    list.Add(new EmployeeTreatmentViewModel
                    {
                        WorkResume = new WorkResumeDto
                        {
                            IdWorkResume = (index == 30 ? Guid.Parse("3de45425-cc4f-4922-bd92-6a503691907d") : 
                                           (index == 29 ? Guid.Parse("bc5b4e58-0af4-4733-9cf2-2fcedb17a10a") :
                                           (index == 28 ? Guid.Parse("0127af6d-2ee8-46cc-b780-8ca9898bab90") :
                                           (index == 27 ? Guid.Parse("faa04a27-21c1-4d55-af41-7fb9fcfe332e") :
                                           (index == 26 ? Guid.Parse("3ccdc06c-328c-4cc4-b5c8-0fb19863100c") :
                                           (index == 25 ? Guid.Parse("7b6baa07-d4fc-4a6c-af52-b9603bbf650a") :
                                           (index == 24 ? Guid.Parse("affa4c84-381a-442c-a16b-a7c88e87a27d") :
                                           (index == 23 ? Guid.Parse("46719f6d-b34b-43ff-9bd0-81e23a05fc5b") :
                                           (index == 22 ? Guid.Parse("619aed70-48a1-4a3b-8147-4ada0e8214a9") :  Guid.Parse("227f6dba-0c60-4cf8-8d5d-2c8bd5c8a986"))))))))) ),
                            IdEmployee = idEmployee2,
                            Date = date,
                            Day = date.Day,
                            Month = date.Month,
                            Year = date.Year,
                            BackColor = (isRest ? "DarkGray" : "MistyRose"),
                            TextColor = (isRest ? "Black" : "#00FFFF"),
                            Observations = (!isRest ? $"Assistencia a filhos - {(index <= 29 ? "08:00" : "00:00")}" : ""),
                            AbsenceDescription = (!isRest ? $"Assistencia a filhos - {(index <= 29 ? "08:00" : "00:00")}" : ""),
                            IsNew = isRest,
                            ExtraHoursAproved = (!pLogic.Parameters.ParametersDto.ApprovalExtraHoursRequired)
                        },
                        HourPackageResume = new HourPackageResumeDto
                        {
                            IdHoursPackageResume = (index == 30 ? Guid.Parse("3ea0d5d8-e009-4392-95b9-5b0887499d6c") : 
                                                   (index == 29 ? Guid.Parse("53d299dd-d73c-460f-8442-69fa182d7e27") :
                                                   (index == 28 ? Guid.Parse("512cedb9-0c6f-4949-8b4f-26297f08c2b6") :
                                                   (index == 27 ? Guid.Parse("9cb60025-8562-497e-ba25-e062a26f49a7") :
                                                   (index == 26 ? Guid.Parse("7d966561-4ee9-4db9-ad22-6b623d43c0f8") :
                                                   (index == 25 ? Guid.Parse("8bbc5af8-6cc2-4fa1-8a88-88308e5ce032") :
                                                   (index == 24 ? Guid.Parse("66a67b03-f34f-484b-9186-3ae341063718") :
                                                   (index == 23 ? Guid.Parse("706c2d1c-8560-4d03-b6b5-109cd06d7b04") :
                                                   (index == 22 ? Guid.Parse("f7b27da2-c955-4b13-b838-45775786cff1") : Guid.Parse("307d6b22-6b03-4879-aa5f-b8d5f7256419")) ) ) ) ) ) ) )),
                            IdEmployee = idEmployee2,
                            Date = date,
                            Day = date.Day,
                            Month = date.Month,
                            Year = date.Year,
                            Total = 0,
                            Approved = true,
                            IdTypeHourPackageReal = AppIdentifiers.idTypeHoursPackageRealPackageHours,
                            JustificationByEmployee = true,
                            IsNew = isRest
                        },
                        Number = 1001,
                        Name = "Ana Sousa",
                        DepartmentName = "Departamento Desenvolvimento Software"
                    });
                }
                // Days 1 to 5 of the later month for the second employee, each an "Assistencia a
                // filhos - 08:00" absence with fixed ids; index 5 takes the fallback id. These
                // rows set no MinWorkHours or EfectiveWorkHours.
                for (int index = 1; index <= 5; index++)
                {
                    DateTime date = DateTime.Parse($"2021-02-{index:D2}");
                    // Absence row for the second employee; the package part has Total 0 and IsNew
                    // false.
                    list.Add(new EmployeeTreatmentViewModel
                    {
                        WorkResume = new WorkResumeDto
                        {
                            IdWorkResume = (index == 4 ? Guid.Parse("f36df31d-44b3-47dc-95c4-32b55b9e973e") :
                                           (index == 3 ? Guid.Parse("f4aa9e72-5ec3-44da-863c-8925711df42a") :
                                           (index == 2 ? Guid.Parse("90e5689d-453e-4ac6-a28d-25d9487c66ae") :
                                           (index == 1 ? Guid.Parse("58173f4c-129f-4936-a7ec-1a13015987c2") : Guid.Parse("f0aea5b5-92b1-428e-98b4-e67c8acdd794")) ) )),
                            IdEmployee = idEmployee2,
                            Date = date,
                            Day = date.Day,
                            Month = date.Month,
                            Year = date.Year,
                            BackColor = "MistyRose",
                            TextColor = "#00FFFF",
                            Observations = "Assistencia a filhos - 08:00",
                            AbsenceDescription = "Assistencia a filhos - 08:00",
                            IsNew = false,
                            ExtraHoursAproved = (!pLogic.Parameters.ParametersDto.ApprovalExtraHoursRequired)
                        },
                        HourPackageResume = new HourPackageResumeDto
                        {
                            IdHoursPackageResume = (index == 4 ? Guid.Parse("9212ab7b-8d51-43ea-8b9d-270505dacfc2") :
                                                   (index == 3 ? Guid.Parse("cd165b4d-2a38-4db7-ba0f-b41748a8e554") :
                                                   (index == 2 ? Guid.Parse("7203ad97-487d-4dc4-9c4c-15efff68bf1f") :
                                                   (index == 1 ? Guid.Parse("f964ff4c-edaa-4dd4-89d1-544c1ccdb1f7") : Guid.Parse("56c0590c-9eec-4134-beb1-2c48c2acc832")) ) )),
                            IdEmployee = idEmployee2,
                            Date = date,
                            Day = date.Day,
                            Month = date.Month,
                            Year = date.Year,
                            Total = 0,
                            Approved = true,
                            IdTypeHourPackageReal = AppIdentifiers.idTypeHoursPackageRealPackageHours,
                            JustificationByEmployee = true,
                            IsNew = false
                        },
                        Number = 1001,
                        Name = "Ana Sousa",
                        DepartmentName = "Departamento Desenvolvimento Software"
                    });
                }
                // Two rest days for the second employee.
                for (int index = 6; index <= 7; index++)
                {
                    DateTime date = DateTime.Parse($"2021-02-{index:D2}");
                    list.Add(new EmployeeTreatmentViewModel
                    {
                        WorkResume = new WorkResumeDto
                        {
                            IdWorkResume = Guid.Empty,
                            IdEmployee = idEmployee2,
                            Date = date,
                            Day = date.Day,
                            Month = date.Month,
                            Year = date.Year,
                            BackColor = "DarkGray",
                            TextColor = "Black",
                            IsNew = true,
                            ExtraHoursAproved = (!pLogic.Parameters.ParametersDto.ApprovalExtraHoursRequired)
                        },
                        HourPackageResume = new HourPackageResumeDto
                        {
                            IdEmployee = idEmployee2,
                            Date = date,
                            Day = date.Day,
                            Month = date.Month,
                            Year = date.Year,
                            Approved = true,
                            IdTypeHourPackageReal = AppIdentifiers.idTypeHoursPackageRealPackageHours,
                            JustificationByEmployee = true,
                            IsNew = true
                        },
                        Number = 1001,
                        Name = "Ana Sousa",
                        DepartmentName = "Departamento Desenvolvimento Software"
                    });
                }
                // 04:58→13:30 is 512 minutes; 512 − 480 = 32 feeds both ExtraHoursOriginalValue
                // and the "00:32" Total.
                DateTime dateEight2 = DateTime.Parse("2021-02-08");
                list.Add(new EmployeeTreatmentViewModel
                {
                    WorkResume = new WorkResumeDto
                    {
                        IdWorkResume = Guid.Parse("8323d74e-a6eb-49e9-b0a9-66f688f9da73"),
                        IdEmployee = idEmployee2,
                        Date = dateEight2,
                        Day = dateEight2.Day,
                        Month = dateEight2.Month,
                        Year = dateEight2.Year,
                        M1 = ParseTime("04:58", dateEight2),
                        M2 = ParseTime("13:30", dateEight2),
                        StartOfDay = dateEight2.Date,
                        EndOfDay = dateEight2.Date.AddDays(1).AddSeconds(-1),
                        MinWorkHours = AppConstants.GetMinimunDate().AddHours(8),
                        EfectiveWorkHours = AppConstants.GetMinimunDate().Add(TimeSpan.FromMinutes(512)),
                        ExtraHoursOriginalValue = AppConstants.GetMinimunDate().Add(TimeSpan.FromMinutes(32)),
                        BackColor = "White",
                        TextColor = "Black",
                        Observations = "Horas Extra",
                        IsNew = false,
                        ExtraHoursAproved = (!pLogic.Parameters.ParametersDto.ApprovalExtraHoursRequired)
                    },
                    HourPackageResume = new HourPackageResumeDto
                    {
                        IdHoursPackageResume = Guid.Parse("b728a22f-78d1-4a76-951a-c753eda52a8e"),
                        IdEmployee = idEmployee2,
                        Date = dateEight2,
                        Day = dateEight2.Day,
                        Month = dateEight2.Month,
                        Year = dateEight2.Year,
                        Total = ParseMinutesFromTime("00:32"),
                        Approved = true,
                        IdTypeHourPackageReal = AppIdentifiers.idTypeHoursPackageRealPackageHours,
                        JustificationByEmployee = true,
                        IsNew = false
                    },
                    Number = 1001,
                    Name = "Ana Sousa",
                    DepartmentName = "Departamento Desenvolvimento Software"
                });
                // Two pairs: 04:57→09:01 is 244 and 09:32→13:29 is 237, a total of 481.
                // ExtraHoursOriginalValue is the single minute above 480. The package Total is
                // "00:00", which returns 0.
                DateTime dateNine2 = DateTime.Parse("2021-02-09");
                list.Add(new EmployeeTreatmentViewModel
                {
                    WorkResume = new WorkResumeDto
                    {
                        IdWorkResume = Guid.Parse("96a4425d-ab13-4024-aac9-17752cf68c3a"),
                        IdEmployee = idEmployee2,
                        Date = dateNine2,
                        Day = dateNine2.Day,
                        Month = dateNine2.Month,
                        Year = dateNine2.Year,
                        M1 = ParseTime("04:57", dateNine2),
                        M2 = ParseTime("09:01", dateNine2),
                        M3 = ParseTime("09:32", dateNine2),
                        M4 = ParseTime("13:29", dateNine2),
                        StartOfDay = dateNine2.Date,
                        EndOfDay = dateNine2.Date.AddDays(1).AddSeconds(-1),
                        MinWorkHours = AppConstants.GetMinimunDate().AddHours(8),
                        EfectiveWorkHours = AppConstants.GetMinimunDate().Add(TimeSpan.FromMinutes(481)),
                        ExtraHoursOriginalValue = AppConstants.GetMinimunDate().Add(TimeSpan.FromMinutes(1)),
                        BackColor = "White",
                        TextColor = "Black",
                        Observations = "Horas Extra",
                        IsNew = false,
                        ExtraHoursAproved = (!pLogic.Parameters.ParametersDto.ApprovalExtraHoursRequired)
                    },
                    HourPackageResume = new HourPackageResumeDto
                    {
                        IdHoursPackageResume = Guid.Parse("555d66d0-cd23-46a8-8b41-671b9756c8c8"),
                        IdEmployee = idEmployee2,
                        Date = dateNine2,
                        Day = dateNine2.Day,
                        Month = dateNine2.Month,
                        Year = dateNine2.Year,
                        Total = ParseMinutesFromTime("00:00"),
                        Approved = true,
                        IdTypeHourPackageReal = AppIdentifiers.idTypeHoursPackageRealPackageHours,
                        JustificationByEmployee = true,
                        IsNew = false
                    },
                    Number = 1001,
                    Name = "Ana Sousa",
                    DepartmentName = "Departamento Desenvolvimento Software"
                });
                // 04:59→09:15 is 256 and 09:51→13:30 is 219, a total of 475. The 5 minutes missing
                // to reach 480 are the "00:05" in the absence text. No ExtraHoursOriginalValue is
                // set on this row.
                DateTime dateTen2 = DateTime.Parse("2021-02-10");
                list.Add(new EmployeeTreatmentViewModel
                {
                    WorkResume = new WorkResumeDto
                    {
                        IdWorkResume = Guid.Parse("f7e4c298-3fd7-4276-b75a-c82c2755826f"),
                        IdEmployee = idEmployee2,
                        Date = dateTen2,
                        Day = dateTen2.Day,
                        Month = dateTen2.Month,
                        Year = dateTen2.Year,
                        M1 = ParseTime("04:59", dateTen2),
                        M2 = ParseTime("09:15", dateTen2),
                        M3 = ParseTime("09:51", dateTen2),
                        M4 = ParseTime("13:30", dateTen2),
                        StartOfDay = dateTen2.Date,
                        EndOfDay = dateTen2.Date.AddDays(1).AddSeconds(-1),
                        MinWorkHours = AppConstants.GetMinimunDate().AddHours(8),
                        EfectiveWorkHours = AppConstants.GetMinimunDate().Add(TimeSpan.FromMinutes(475)),
                        BackColor = "#FF0000",
                        TextColor = "#000000",
                        Observations = "Falta Injustificada - 00:05",
                        AbsenceDescription = "Falta Injustificada - 00:05",
                        IsNew = false,
                        ExtraHoursAproved = (!pLogic.Parameters.ParametersDto.ApprovalExtraHoursRequired)
                    },
                    HourPackageResume = new HourPackageResumeDto
                    {
                        IdHoursPackageResume = Guid.Parse("0d8daae5-9a0b-42bf-b569-81033ae5c39d"),
                        IdEmployee = idEmployee2,
                        Date = dateTen2,
                        Day = dateTen2.Day,
                        Month = dateTen2.Month,
                        Year = dateTen2.Year,
                        Total = 0,
                        Approved = true,
                        IdTypeHourPackageReal = AppIdentifiers.idTypeHoursPackageRealPackageHours,
                        JustificationByEmployee = true,
                        IsNew = false
                    },
                    Number = 1001,
                    Name = "Ana Sousa",
                    DepartmentName = "Departamento Desenvolvimento Software"
                });
                // 08:58→09:35 is 37 and 13:29→18:00 is 271, a total of 308; 480 − 308 = 172
                // minutes, the "02:52" in the text. LateTime carries a separate literal of 178.
                DateTime dateEleven2 = DateTime.Parse("2021-02-11");
                list.Add(new EmployeeTreatmentViewModel
                {
                    WorkResume = new WorkResumeDto
                    {
                        IdWorkResume = Guid.Parse("b85543e7-416e-418e-9889-6f773c98a24e"),
                        IdEmployee = idEmployee2,
                        Date = dateEleven2,
                        Day = dateEleven2.Day,
                        Month = dateEleven2.Month,
                        Year = dateEleven2.Year,
                        M1 = ParseTime("08:58", dateEleven2),
                        M2 = ParseTime("09:35", dateEleven2),
                        M3 = ParseTime("13:29", dateEleven2),
                        M4 = ParseTime("18:00", dateEleven2),
                        StartOfDay = dateEleven2.Date,
                        EndOfDay = dateEleven2.Date.AddDays(1).AddSeconds(-1),
                        MinWorkHours = AppConstants.GetMinimunDate().AddHours(8),
                        EfectiveWorkHours = AppConstants.GetMinimunDate().Add(TimeSpan.FromMinutes(308)),
                        LateTime = AppConstants.GetMinimunDate().Add(TimeSpan.FromMinutes(178)),
                        BackColor = "#FF0000",
                        TextColor = "#000000",
                        Observations = "Falta Injustificada - 02:52",
                        AbsenceDescription = "Falta Injustificada - 02:52",
                        IsNew = false,
                        ExtraHoursAproved = (!pLogic.Parameters.ParametersDto.ApprovalExtraHoursRequired)
                    },
                    HourPackageResume = new HourPackageResumeDto
                    {
                        IdHoursPackageResume = Guid.Parse("ae2514d9-92c9-4ac9-926d-41698823dd8a"),
                        IdEmployee = idEmployee2,
                        Date = dateEleven2,
                        Day = dateEleven2.Day,
                        Month = dateEleven2.Month,
                        Year = dateEleven2.Year,
                        Total = 0,
                        Approved = true,
                        IdTypeHourPackageReal = AppIdentifiers.idTypeHoursPackageRealPackageHours,
                        JustificationByEmployee = true,
                        IsNew = false
                    },
                    Number = 1001,
                    Name = "Ana Sousa",
                    DepartmentName = "Departamento Desenvolvimento Software"
                });
                // 05:00→13:30 is 510 minutes; 510 − 480 = 30 feeds both extra-hour fields.
                DateTime dateTwelve2 = DateTime.Parse("2021-02-12");
                list.Add(new EmployeeTreatmentViewModel
                {
                    WorkResume = new WorkResumeDto
                    {
                        IdWorkResume = Guid.Parse("eefe4e0a-5347-4186-ae6c-64ebb8dbaebc"),
                        IdEmployee = idEmployee2,
                        Date = dateTwelve2,
                        Day = dateTwelve2.Day,
                        Month = dateTwelve2.Month,
                        Year = dateTwelve2.Year,
                        M1 = ParseTime("05:00", dateTwelve2),
                        M2 = ParseTime("13:30", dateTwelve2),
                        StartOfDay = dateTwelve2.Date,
                        EndOfDay = dateTwelve2.Date.AddDays(1).AddSeconds(-1),
                        MinWorkHours = AppConstants.GetMinimunDate().AddHours(8),
                        EfectiveWorkHours = AppConstants.GetMinimunDate().Add(TimeSpan.FromMinutes(510)),
                        ExtraHoursOriginalValue = AppConstants.GetMinimunDate().Add(TimeSpan.FromMinutes(30)),
                        BackColor = "White",
                        TextColor = "Black",
                        Observations = "Horas Extra",
                        IsNew = false,
                        ExtraHoursAproved = (!pLogic.Parameters.ParametersDto.ApprovalExtraHoursRequired)
                    },
                    HourPackageResume = new HourPackageResumeDto
                    {
                        IdHoursPackageResume = Guid.Parse("b52672fd-0d10-4bc2-999d-670c8c29a973"),
                        IdEmployee = idEmployee2,
                        Date = dateTwelve2,
                        Day = dateTwelve2.Day,
                        Month = dateTwelve2.Month,
                        Year = dateTwelve2.Year,
                        Total = ParseMinutesFromTime("00:30"),
                        Approved = true,
                        IdTypeHourPackageReal = AppIdentifiers.idTypeHoursPackageRealPackageHours,
                        JustificationByEmployee = true,
                        IsNew = false
                    },
                    Number = 1001,
                    Name = "Ana Sousa",
                    DepartmentName = "Departamento Desenvolvimento Software"
                });
                // Rest days 13 and 14 for the second employee.
                for (int index = 13; index <= 14; index++)
                {
                    DateTime date = DateTime.Parse($"2021-02-{index:D2}");
                    list.Add(new EmployeeTreatmentViewModel
                    {
                        WorkResume = new WorkResumeDto
                        {
                            IdWorkResume = Guid.Empty,
                            IdEmployee = idEmployee2,
                            Date = date,
                            Day = date.Day,
                            Month = date.Month,
                            Year = date.Year,
                            BackColor = "DarkGray",
                            TextColor = "Black",
                            IsNew = true,
                            ExtraHoursAproved = (!pLogic.Parameters.ParametersDto.ApprovalExtraHoursRequired)
                        },
                        HourPackageResume = new HourPackageResumeDto
                        {
                            IdEmployee = idEmployee2,
                            Date = date,
                            Day = date.Day,
                            Month = date.Month,
                            Year = date.Year,
                            Approved = true,
                            IdTypeHourPackageReal = AppIdentifiers.idTypeHoursPackageRealPackageHours,
                            JustificationByEmployee = true,
                            IsNew = true
                        },
                        Number = 1001,
                        Name = "Ana Sousa",
                        DepartmentName = "Departamento Desenvolvimento Software"
                    });
                }
                // Férias row for the second employee, the same as the first employee's apart from
                // the ids and display fields.
                DateTime dateFifteen2 = DateTime.Parse("2021-02-15");
                list.Add(new EmployeeTreatmentViewModel
                {
                    WorkResume = new WorkResumeDto
                    {
                        IdWorkResume = Guid.Parse("13b53c08-1352-47e1-9ea4-ad69a2c21bc9"),
                        IdEmployee = idEmployee2,
                        Date = dateFifteen2,
                        Day = dateFifteen2.Day,
                        Month = dateFifteen2.Month,
                        Year = dateFifteen2.Year,
                        BackColor = "#FF8000",
                        TextColor = "#000000",
                        Observations = "Férias",
                        AbsenceDescription = "Férias",
                        IsNew = false,
                        ExtraHoursAproved = (!pLogic.Parameters.ParametersDto.ApprovalExtraHoursRequired)
                    },
                    HourPackageResume = new HourPackageResumeDto
                    {
                        IdHoursPackageResume = Guid.Parse("e853640f-6e10-4f2d-bc2c-e74a96cca2e9"),
                        IdEmployee = idEmployee2,
                        Date = dateFifteen2,
                        Day = dateFifteen2.Day,
                        Month = dateFifteen2.Month,
                        Year = dateFifteen2.Year,
                        Total = 0,
                        Approved = true,
                        IdTypeHourPackageReal = AppIdentifiers.idTypeHoursPackageRealPackageHours,
                        JustificationByEmployee = true,
                        IsNew = false
                    },
                    Number = 1001,
                    Name = "Ana Sousa",
                    DepartmentName = "Departamento Desenvolvimento Software"
                });
                // Holiday row for the second employee; it has no id and IsNew is true.
                DateTime dateSixteen2 = DateTime.Parse("2021-02-16");
                list.Add(new EmployeeTreatmentViewModel
                {
                    WorkResume = new WorkResumeDto
                    {
                        IdWorkResume = Guid.Empty,
                        IdEmployee = idEmployee2,
                        Date = dateSixteen2,
                        Day = dateSixteen2.Day,
                        Month = dateSixteen2.Month,
                        Year = dateSixteen2.Year,
                        BackColor = "#FF00FF",
                        TextColor = "#000080",
                        Observations = "- Feriado",
                        IsNew = true,
                        ExtraHoursAproved = (!pLogic.Parameters.ParametersDto.ApprovalExtraHoursRequired)
                    },
                    HourPackageResume = new HourPackageResumeDto
                    {
                        IdEmployee = idEmployee2,
                        Date = dateSixteen2,
                        Day = dateSixteen2.Day,
                        Month = dateSixteen2.Month,
                        Year = dateSixteen2.Year,
                        Approved = true,
                        IdTypeHourPackageReal = AppIdentifiers.idTypeHoursPackageRealPackageHours,
                        JustificationByEmployee = true,
                        IsNew = true
                    },
                    Number = 1001,
                    Name = "Ana Sousa",
                    DepartmentName = "Departamento Desenvolvimento Software"
                });
                // Absence tuples for the second employee in which some punches are missing; the
                // loop skips empty M3 or M4 strings instead of parsing them. Example: the first
                // tuple has only 04:59→09:50, which is 291 minutes, and its text splits the 189
                // missing minutes into 00:10 and 02:59. With three punches (04:58, 09:23, 09:59),
                // the minutes are those of the closed pair 04:58→09:23, which is 265.
                var auxiliarData6 = new[]
                {
                    (Date: DateTime.Parse("2021-02-17"), WorkResumeId: Guid.Parse("5630513e-e66f-41c0-b658-e2f09be03c20"), HourPackageResumeId: Guid.Parse("377c3115-77b0-4e32-ad15-2238ee98b289"), M1: "04:59", M2: "09:50", M3: "", M4: "", TimeDifference: ("Falta Injustificada - 00:10 | Falta Injustificada - 02:59", 291)),
                    (Date: DateTime.Parse("2021-02-18"), WorkResumeId: Guid.Parse("df3f81db-e0ce-4aaa-bb0d-34fa60214021"), HourPackageResumeId: Guid.Parse("d9c12537-fe2b-46bc-9e3a-665ee4db35f4"), M1: "04:58", M2: "09:19", M3: "09:52", M4: "13:29", TimeDifference: ("Falta Injustificada - 00:02", 478)),
                    (Date: DateTime.Parse("2021-02-19"), WorkResumeId: Guid.Parse("62fb99e3-c44f-499c-b8ae-aa4403bd9910"), HourPackageResumeId: Guid.Parse("307a5faf-040c-4188-9c56-94939dbb0255"), M1: "04:59", M2: "09:17", M3: "09:53", M4: "13:30", TimeDifference: ("Falta Injustificada - 00:05", 475)),
                    (Date: DateTime.Parse("2021-02-20"), WorkResumeId: Guid.Empty, HourPackageResumeId: Guid.Empty, M1: "", M2: "", M3: "", M4: "", TimeDifference: ("", 0)),
                    (Date: DateTime.Parse("2021-02-21"), WorkResumeId: Guid.Empty, HourPackageResumeId: Guid.Empty, M1: "", M2: "", M3: "", M4: "", TimeDifference: ("", 0)),
                    (Date: DateTime.Parse("2021-02-22"), WorkResumeId: Guid.Parse("7a477826-3452-4670-96ed-548dba1c220c"), HourPackageResumeId: Guid.Parse("37293d95-be34-4e57-903f-db1765645d62"), M1: "04:57", M2: "09:15", M3: "09:53", M4: "13:31", TimeDifference: ("Falta Injustificada - 00:04", 476)),
                    (Date: DateTime.Parse("2021-02-23"), WorkResumeId: Guid.Parse("a9e9f822-70f8-4277-8373-586b7f79f672"), HourPackageResumeId: Guid.Parse("38270b33-280e-4e77-9f1c-23ba9c886790"), M1: "04:59", M2: "09:11", M3: "09:45", M4: "13:30", TimeDifference: ("Falta Injustificada - 00:03", 477)),
                    (Date: DateTime.Parse("2021-02-24"), WorkResumeId: Guid.Parse("64d37b62-4ba9-4f46-92e4-cd4874d6e34d"), HourPackageResumeId: Guid.Parse("6394e288-4c8b-419d-bc71-2fbc4c6baa6d"), M1: "04:58", M2: "09:23", M3: "09:59", M4: "", TimeDifference: ("Falta Injustificada - 00:37", 265)),
                    (Date: DateTime.Parse("2021-02-25"), WorkResumeId: Guid.Parse("58553b5a-f17d-44be-a978-a18d7723d027"), HourPackageResumeId: Guid.Parse("a2bfbd90-05c3-4886-8d5b-3d555c8562bf"), M1: "04:58", M2: "09:18", M3: "13:30", M4: "", TimeDifference: ("Falta Injustificada - 00:42 | Falta Injustificada - 02:58", 260)),
                    (Date: DateTime.Parse("2021-02-26"), WorkResumeId: Guid.Parse("188b562e-a932-47b2-97a6-0875945e0a72"), HourPackageResumeId: Guid.Parse("5a7e6ebe-6060-4350-94bb-e9110f3fd4d8"), M1: "04:59", M2: "09:33", M3: "10:10", M4: "13:29", TimeDifference: ("Falta Injustificada - 00:07", 473)),
                };
                // Same rest detection as the first employee's absence loop, but the work resume is
                // built first and its later punches are filled in conditionally.
                foreach (var item6 in auxiliarData6)
                {
                    DateTime date = item6.Date;
                    Guid workResumeId = item6.WorkResumeId;
                    Guid hourPackageResumeId = item6.HourPackageResumeId;
                    string m1 = item6.M1;
                    string m2 = item6.M2;
                    string m3 = item6.M3;
                    string m4 = item6.M4;
                    (string Reason, int
                     MinutesDiff) timeDifference = item6.TimeDifference;
                    // Rest requires both an empty id and an empty first punch, as in the first
                    // employee's absence loop.
                    if (workResumeId == Guid.Empty && string.IsNullOrEmpty(m1))
                    {
                        // Rest row for the second employee.
                        list.Add(new EmployeeTreatmentViewModel
                        {
                            WorkResume = new WorkResumeDto
                            {
                                IdWorkResume = Guid.Empty,
                                IdEmployee = idEmployee2,
                                Date = date,
                                Day = date.Day,
                                Month = date.Month,
                                Year = date.Year,
                                BackColor = "DarkGray",
                                TextColor = "Black",
                                IsNew = true,
                                ExtraHoursAproved = (!pLogic.Parameters.ParametersDto.ApprovalExtraHoursRequired)
                            },
                            HourPackageResume = new HourPackageResumeDto
                            {
                                IdEmployee = idEmployee2,
                                Date = date,
                                Day = date.Day,
                                Month = date.Month,
                                Year = date.Year,
                                Approved = true,
                                IdTypeHourPackageReal = AppIdentifiers.idTypeHoursPackageRealPackageHours,
                                JustificationByEmployee = true,
                                IsNew = true
                            },
                            Number = 1001,
                            Name = "Ana Sousa",
                            DepartmentName = "Departamento Desenvolvimento Software"
                        });
                        // Stops a rest tuple from reaching the absence-row construction below.
                        continue;
                    }
                    // M1 and M2 are parsed without a check, so an empty string would become the
                    // minimum date from ParseTime. M3 and M4 are left out of the initializer so
                    // that they can be set only when present.
                    WorkResumeDto workResume = new WorkResumeDto
                    {
                        IdWorkResume = workResumeId,
                        IdEmployee = idEmployee2,
                        Date = date,
                        Day = date.Day,
                        Month = date.Month,
                        Year = date.Year,
                        M1 = ParseTime(m1, date),
                        M2 = ParseTime(m2, date),
                        StartOfDay = date.Date,
                        EndOfDay = date.Date.AddDays(1).AddSeconds(-1),
                        MinWorkHours = AppConstants.GetMinimunDate().AddHours(8),
                        EfectiveWorkHours = AppConstants.GetMinimunDate().Add(TimeSpan.FromMinutes(timeDifference.MinutesDiff)),
                        BackColor = "#FF0000",
                        TextColor = "#000000",
                        Observations = timeDifference.Reason,
                        AbsenceDescription = timeDifference.Reason,
                        IsNew = false,
                        ExtraHoursAproved = (!pLogic.Parameters.ParametersDto.ApprovalExtraHoursRequired)
                    };
                    // Sets M3 only for a non-empty punch. Otherwise M3 keeps the DTO's initial
                    // value rather than the minimum date that ParseTime returns for empty input.
                    if (!string.IsNullOrEmpty(m3))
                    {
                        workResume.M3 = ParseTime(m3, date);
                    }
                    // Same rule for M4. Three of the worked tuples leave it empty; for example,
                    // the tuple with M3 "13:30" fills M3 and leaves M4 unset.
                    if (!string.IsNullOrEmpty(m4))
                    {
                        workResume.M4 = ParseTime(m4, date);
                    }
                    // Attaches the prepared workResume as is; the package part has Total 0, like
                    // the other absence rows.
                    list.Add(new EmployeeTreatmentViewModel
                    {
                        WorkResume = workResume,
                        HourPackageResume = new HourPackageResumeDto
                        {
                            IdHoursPackageResume = hourPackageResumeId,
                            IdEmployee = idEmployee2,
                            Date = date,
                            Day = date.Day,
                            Month = date.Month,
                            Year = date.Year,
                            Total = 0,
                            Approved = true,
                            IdTypeHourPackageReal = AppIdentifiers.idTypeHoursPackageRealPackageHours,
                            JustificationByEmployee = true,
                            IsNew = false,
                        },
                        Number = 1001,
                        Name = "Ana Sousa",
                        DepartmentName = "Departamento Desenvolvimento Software"
                    });
                }
                // Rest rows for the last two days of the later month, for the second employee.
                for (int index = 27; index <= 28; index++)
                {
                    DateTime date = DateTime.Parse($"2021-02-{index:D2}");
                    list.Add(new EmployeeTreatmentViewModel
                    {
                        WorkResume = new WorkResumeDto
                        {
                            IdWorkResume = Guid.Empty,
                            IdEmployee = idEmployee2,
                            Date = date,
                            Day = date.Day,
                            Month = date.Month,
                            Year = date.Year,
                            BackColor = "DarkGray",
                            TextColor = "Black",
                            IsNew = true,
                            ExtraHoursAproved = (!pLogic.Parameters.ParametersDto.ApprovalExtraHoursRequired)
                        },
                        HourPackageResume = new HourPackageResumeDto
                        {
                            IdEmployee = idEmployee2,
                            Date = date,
                            Day = date.Day,
                            Month = date.Month,
                            Year = date.Year,
                            Approved = true,
                            IdTypeHourPackageReal = AppIdentifiers.idTypeHoursPackageRealPackageHours,
                            JustificationByEmployee = true,
                            IsNew = true
                        },
                        Number = 1001,
                        Name = "Ana Sousa",
                        DepartmentName = "Departamento Desenvolvimento Software"
                    });
                }
                // Runs the same display merge as the repository path, passing the demo list and
                // pLogic.EmployeeDetails.EmployeeList. It runs before sorting, so the sort sees
                // the rows as the merge leaves them.
                EmployeeInfoMerger.MergeEmployeeDisplayInfo(list, pLogic.EmployeeDetails.EmployeeList);
                // Sorts by Number, then Date. LINQ OrderBy is stable, so rows with equal Number
                // and Date keep their insertion order. ToList returns a new list, and the built
                // list stays unsorted.
                return list.OrderBy(x => x.Number).ThenBy(x => x.Date).ToList();
            }
            // Repository path: loads the stored rows for the given employees and range. This list
            // is extended in place below and is the one sorted and returned.
            List<EmployeeTreatmentViewModel> workResumeList = pLogic.WorkResumeRepository.GetWorkResumeEmployeeTreatmentViewModel(idEmployeeList, startDate, endDate);
            // Gap-filling is optional. With AllDaysInReports off, only the repository's rows are
            // returned.
            if (pLogic.Parameters.ParametersDto.AllDaysInReports)
            {
                // Cria um HashSet para acesso rápido a pares de (IdEmployee, Date)
                HashSet<(Guid IdEmployee, DateTime Date)> existingSet = new HashSet<(Guid, DateTime)>(
                    workResumeList.Select(x => (x.IdEmployee, x.Date.Date))
                );
                // Walks each requested employee. A duplicated id in idEmployeeList adds no extra
                // rows, because the keys recorded below stop a second pass from filling the same
                // days again.
                foreach (var idEmployee in idEmployeeList)
                {
                    // Looks up the employee in the auxiliary table by IdEmployees. The employee's
                    // parameter settings are needed for the package defaults of the new rows.
                    EmployeeDto findEmployee = pLogic.AuxiliarTables.Employees.FirstOrDefault(x => (x.IdEmployees == idEmployee));
                    // An id missing from the auxiliary table gets no filler rows, although any
                    // stored rows for it remain in the result.
                    if (findEmployee == null)
                    {
                        continue;
                    }
                    // Per-employee settings from Core. Two of them set the new package's Approved
                    // and JustificationByEmployee flags.
                    EmployeeParameterSettings dtoParameters = pLogic.Core.GetEmployeeParametersDto(findEmployee);
                    // Inclusive day loop from startDate to endDate; when endDate is earlier than
                    // startDate, no day is visited. The date keeps startDate's time of day, and
                    // the new row's Date keeps that time too. The set key uses .Date, so matching
                    // against stored rows is by calendar day.
                    for (DateTime date = startDate; date <= endDate; date = date.AddDays(1))
                    {
                        // Verifica se existe uma linha nesse dia para o colaborador
                        var key = (idEmployee, date.Date);
                        // Only days missing from the set get a filler row, so a day that already
                        // has a stored row is not duplicated.
                        if (!existingSet.Contains(key))
                        {
                            // Filler row with ids left unset and IsNew true on both parts.
                            // Approved copies HoursPackageAutomaticallyApproved.
                            // JustificationByEmployee is the negation of
                            // HourPackageNeedEmployeeJustification, so for an employee who must
                            // justify it starts false.
                            EmployeeTreatmentViewModel viewModel = new EmployeeTreatmentViewModel
                            {
                                WorkResume = new WorkResumeDto
                                {
                                    IdEmployee = idEmployee,
                                    Date = date,
                                    Day = date.Day,
                                    Month = date.Month,
                                    Year = date.Year,
                                    ExtraHoursAproved = (!pLogic.Parameters.ParametersDto.ApprovalExtraHoursRequired),
                                    IsNew = true
                                },
                                HourPackageResume = new HourPackageResumeDto
                                {
                                    IdEmployee = idEmployee,
                                    Date = date,
                                    Day = date.Day,
                                    Month = date.Month,
                                    Year = date.Year,
                                    Approved = dtoParameters.HoursPackageAutomaticallyApproved,
                                    IdTypeHourPackageReal = AppIdentifiers.idTypeHoursPackageRealPackageHours,
                                    JustificationByEmployee = (!dtoParameters.HourPackageNeedEmployeeJustification),
                                    IsNew = true
                                }
                            };
                            // Each filler row starts with the configured no-schedule description;
                            // the holiday branch appends to it.
                            viewModel.WorkResume.Observations = pLogic.Parameters.ParametersDto.DescriptionToAppearInDaysWithoutSchedule;
                            // Holidays are tested before weekends. A holiday that falls on a day
                            // IsWeekend also accepts gets the holiday colours and suffix, not the
                            // weekend colours.
                            if (pLogic.Core.VerifyHolidays(date, idEmployee))
                            {
                                // The holiday colours come from parameters; no default is applied
                                // here if they are empty.
                                viewModel.WorkResume.BackColor = pLogic.Parameters.ParametersDto.HolidaysBackColor;
                                viewModel.WorkResume.TextColor = pLogic.Parameters.ParametersDto.HolidaysTextColor;
                                // Appends " - " and the localised Resx.Holiday text. With an empty
                                // or null description, the observation starts with " - ".
                                viewModel.WorkResume.Observations += $" - {Resx.Holiday}";
                            }
                            else if (BusinessCalendarHelper.IsWeekend(date))
                            {
                                // Non-holiday weekend days take the weekend colours, and their
                                // observation stays the plain no-schedule description. Other days
                                // keep the DTO's initial colours.
                                viewModel.WorkResume.BackColor = pLogic.Parameters.ParametersDto.WeekendsBackColor;
                                viewModel.WorkResume.TextColor = pLogic.Parameters.ParametersDto.WeekendsTextColor;
                            }
                            // The row is kept unless both the current role's OnlyIsDataBool is set
                            // and OnlyShowToRolesOnlyIsDataDaysWithErrors is on; in that case the
                            // empty day is left out. The key is recorded below in either case.
                            if ((!pLogic.EmployeeDetails.Role.OnlyIsDataBool) || (!pLogic.Parameters.ParametersDto.OnlyShowToRolesOnlyIsDataDaysWithErrors))
                            {
                                // Appends to the repository list itself, so filler rows sit after
                                // the stored ones until the final sort orders them by Number and
                                // Date.
                                workResumeList.Add(viewModel);
                            }
                            // Marca o dia como processado
                            existingSet.Add(key);
                        }
                    }
                }
            }
            // Same display merge as the demo path, run on stored and filler rows together before
            // sorting.
            EmployeeInfoMerger.MergeEmployeeDisplayInfo(workResumeList, pLogic.EmployeeDetails.EmployeeList);
            // Returns a sorted copy ordered by Number, then Date; ties keep insertion order
            // because OrderBy is stable.
            return workResumeList.OrderBy(x => x.Number).ThenBy(x => x.Date).ToList();

            // C# local function; callers earlier in the method can use it above its declaration.
            // The demo rows use it to turn an "hh:mm" punch into a DateTime on the given day.
            // Example: ("04:57", some day) returns that day's midnight plus 4:57.
            DateTime ParseTime(string timeStr, DateTime baseDate)
            {
                // Empty or null input maps to the minimum date rather than to midnight, so an
                // absent punch stays distinct from a real 00:00 punch.
                if (string.IsNullOrEmpty(timeStr))
                {
                    return AppConstants.GetMinimunDate();
                }
                // TimeSpan.TryParse reads "hh:mm" as hours and minutes; a bare number such as "8"
                // would be read as days.
                if (TimeSpan.TryParse(timeStr, out TimeSpan timeSpan))
                {
                    // Uses baseDate.Date, so any time carried by baseDate is dropped before the
                    // punch time is added.
                    return baseDate.Date.Add(timeSpan);
                }
                // Unparsable text falls back to the same minimum date as empty input, without
                // throwing.
                return AppConstants.GetMinimunDate();
            }
            // Local helper that converts "hh:mm" to whole minutes for durations and package
            // totals. Example: "02:00" returns 120, and "00:34" returns 34.
            int ParseMinutesFromTime(string timeStr)
            {
                // Empty, null and "00:00" return 0 at once. "00:00" would also parse to 0, so this
                // shortcut does not change any result.
                if (string.IsNullOrEmpty(timeStr) || timeStr == "00:00")
                {
                    return 0;
                }
                // TryParse avoids exceptions, so a malformed string reaches the fallback below
                // instead of stopping the demo build.
                if (TimeSpan.TryParse(timeStr, out TimeSpan timeSpan))
                {
                    // TotalMinutes is a double, and the cast truncates any seconds, so "00:34:50"
                    // would give 34.
                    return (int)timeSpan.TotalMinutes;
                }
                // Unparsable input counts as 0 minutes. In the worked-row loops above, a malformed
                // Total therefore yields a row of exactly 480 effective minutes.
                return 0;
            }
        }
    }
}
