/*
 * Runs the job class's web-service imports and exports against a local HTTP service from
 * SapWebServiceStub, which records the operation, login and items of each request it accepts. Open
 * prepares the shipped data so that the employee has a fixed cost center and a company number.
 * Displaced adds a run of approved clockings, and Posted flattens the recorded items into text for
 * comparison. Import tests check the DataTables that come back. Export tests check the posted
 * fields. The refusal test checks that bad credentials or a request to the wrong operation leave
 * nothing recorded, and that a displacement that is too short is never sent.
 */
using System.Data;
using track.application.Logic.ImportExport;
using track.domain.Entities;
using track.infrastructure;
using track.stubs;
using Xunit;

namespace track.tests
{
    // Job D3: the SAP web services, against the stand-in, with the Pelbevo data the exports send.
    public class WebServiceJobsTests
    {
        /// <summary>
        /// Fixed ids in the shipped data: the cost center that becomes the employee's fixed one and
        /// the home device's affectation, and the System device.
        /// </summary>
        private static readonly Guid GeneralCc = Guid.Parse("00000002-0000-4000-8000-000000000003");
        private static readonly Guid SystemDevice = Guid.Parse("00000002-0000-4000-8000-000000000009");

        // The fields of each item posted to an operation, joined by spaces
        private static List<string> Posted(SapWebServiceStub sap, string operation, params string[] fields) =>
            sap.Received.Where(r => r.Operation == operation).SelectMany(r => r.Items)
                .Select(i => string.Join(" ", fields.Select(f => i[f]))).ToList();

        // Ana clocks in on days of November (the given days on the System device, whose affectation is none of hers, the last on a device at her cost center)
        private static void Displaced(LogicContext logic, int days)
        {
            // The home device gets the employee's own cost center as its affectation, so the last
            // clocking is not a displaced one.
            var home = new DeviceDto { IdDevices = Guid.NewGuid(), Name = "Home", IdCostCenterAffectation = GeneralCc };
            logic.CrudService.Add(home);
            // The bound is inclusive, so days + 1 clockings are added: Displaced(logic, 15) puts
            // days 2 to 16 on the System device and day 17 on the home device.
            for (int day = 0; day <= days; day++)
                logic.CrudService.Add(new MovementDto { IdEmployee = TestStart.Ana, Date = new DateTime(2026, 11, 2 + day, 9, 0, 0), Approved = true, IsTimeMoviment = true, Device = day < days ? SystemDevice : home.IdDevices });
        }

        private static LogicContext Open()
        {
            var logic = TestStart.Open(TestStart.DataFile());
            var ana = logic.CrudService.Get<EmployeeDto>(TestStart.Ana);
            // The fixed cost center and company number C1 are what the cost center export sends as
            // Kbu01 for every item.
            ana.FixedCostCenter = true;
            ana.IdCostCenter = GeneralCc;
            ana.CompanyNumber = "C1";
            logic.CrudService.Update(ana);
            return logic;
        }

        [Fact]
        public void Listings_SchedulesAndAbsencesComeFromTheServer()
        {
            // The service accepts only this login and password; using disposes it when the test
            // ends.
            using var sap = SapWebServiceStub.Start(0, "pelbevo", "s3cret");
            sap.AddSchedule("N0918", "Normal 09:00-18:00");
            sap.AddSchedule("T2", "Turno 2");
            sap.AddAbsence("19", "0100", new DateTime(2026, 1, 1), new DateTime(9999, 12, 31), "Doença");
            var job = new SAP(TestStart.Open(TestStart.DataFile()));

            var schedules = job.ImportSchedulesToWS(sap.Url("ZhrWsListagemHorarios"), "pelbevo", "s3cret");
            var absences = job.ImportAbsencesFromWS(sap.Url("ZhrWsListagemAusencias"), "pelbevo", "s3cret");

            // Schedules come back as DataTable rows whose Schkz and Rtext columns keep the order
            // in which they were added.
            Assert.Equal(new[] { "N0918 Normal 09:00-18:00", "T2 Turno 2" }, schedules.AsEnumerable().Select(r => $"{r["Schkz"]} {r["Rtext"]}"));
            // All five absence values come back in the order they were added, with dates formatted
            // as year-month-day.
            Assert.Equal("19 0100 2026-01-01 9999-12-31 Doença", string.Join(" ", Assert.Single(absences.AsEnumerable()).ItemArray));
            // The two imports made one request each, both with the given login.
            Assert.Equal(new[] { "pelbevo", "pelbevo" }, sap.Received.Select(r => r.Login));
        }

        [Fact]
        public void Exports_PostThePelbevoDataOfAnEmployee()
        {
            using var sap = SapWebServiceStub.Start(0, "pelbevo", "s3cret");
            var logic = Open();
            var crud = logic.CrudService;
            // VacationsCode becomes the Subty of the vacation item in the absences export, shown
            // as FER below.
            logic.Parameters.ParametersDto.VacationsCode = "FER";
            // Fifteen displaced days, days 2 to 16, which the allocation export sends as a single
            // item with 15 in Anzhl.
            Displaced(logic, 15);
            // Absences: 4 h on the 7th; 8 h on the 9th and on the 10th of a reason grouped on export; vacations on the 21st and 22nd
            var sick = new ReasonDto { IdReasons = Guid.NewGuid(), Code = "0100" };
            // GroupOnExport on reason 0200 is why its two 8-hour days go out as one item spanning
            // the 9th to the 10th with 16.00 hours, while the ungrouped 0100 absence keeps its
            // 09:00 to 13:00 times.
            var fault = new ReasonDto { IdReasons = Guid.NewGuid(), Code = "0200", GroupOnExport = true };
            crud.Add(sick);
            crud.Add(fault);
            crud.Add(new AbsenceDto { IdEmployees = TestStart.Ana, Reason = sick.IdReasons, StartDate = new DateTime(2026, 12, 7, 9, 0, 0), EndDate = new DateTime(2026, 12, 7, 13, 0, 0), Hours = 4, Approved = true });
            foreach (var day in new[] { 9, 10 })
                crud.Add(new AbsenceDto { IdEmployees = TestStart.Ana, Reason = fault.IdReasons, StartDate = new DateTime(2026, 12, day, 9, 0, 0), EndDate = new DateTime(2026, 12, day, 18, 0, 0), Hours = 8, Approved = true });
            // The two one-day vacations are posted as one FER item covering both days with 2.00.
            foreach (var day in new[] { 21, 22 })
                crud.Add(new VacationDto { IdEmployees = TestStart.Ana, StartDate = new DateTime(2026, 12, day), EndDate = new DateTime(2026, 12, day), NumberDays = 1, Approved = true });
            // Work resumes of the 7th (last clocking 20:00, two extra hours: first and second) to the 9th; cost centers CP on the 7th-8th, CS on the 9th
            crud.Add(new WorkResumeDto { IdEmployee = TestStart.Ana, Date = new DateTime(2026, 12, 7), M1 = new DateTime(2026, 12, 7, 9, 0, 0), M4 = new DateTime(2026, 12, 7, 20, 0, 0) });
            crud.Add(new WorkResumeDto { IdEmployee = TestStart.Ana, Date = new DateTime(2026, 12, 8) });
            crud.Add(new WorkResumeDto { IdEmployee = TestStart.Ana, Date = new DateTime(2026, 12, 9) });
            // These two typed extra hours are posted as Subty 2 and 3, with one-hour ranges of
            // 19:00 to 20:00 and 18:00 to 19:00 that end at the M4 clocking of 20:00.
            foreach (var type in new[] { "00000008-0000-4000-8000-000000000002", "00000008-0000-4000-8000-000000000003" })
                crud.Add(new ExtraHourDto { IdEmployees = TestStart.Ana, Date = new DateTime(2026, 12, 7), DateOfProccess = new DateTime(2026, 12, 7), IdTypeExtraHours = Guid.Parse(type), Quantity = 1 });
            var cp = new CostCenterDto { IdCostCenter = Guid.NewGuid(), Code = "CP" };
            var cs = new CostCenterDto { IdCostCenter = Guid.NewGuid(), Code = "CS" };
            crud.Add(cp);
            crud.Add(cs);
            // CP covers two of the three work resume days and CS one, so the export splits 66.7
            // and 33.3, that is 2/3 and 1/3 rounded to one decimal.
            crud.Add(new EmployeeCostCenterAllocationDto { IdEmployees = TestStart.Ana, IdCostCenter = cp.IdCostCenter, StartDate = new DateTime(2026, 12, 7), EndDate = new DateTime(2026, 12, 8) });
            crud.Add(new EmployeeCostCenterAllocationDto { IdEmployees = TestStart.Ana, IdCostCenter = cs.IdCostCenter, StartDate = new DateTime(2026, 12, 9), EndDate = new DateTime(2026, 12, 9) });
            logic.LoadDetails();
            var job = new SAP(logic);
            string ana = TestStart.Ana.ToString();
            DateTime start = new DateTime(2026, 12, 1), end = new DateTime(2026, 12, 31);

            // The allocation export reads the displacement month, while the other three exports
            // read the month of the absences and resumes.
            job.ExportToWSAllocation(sap.Url("ZhrWsSubDeslocacao"), "pelbevo", "s3cret", job.GetAllocationPelbevo(ana, new DateTime(2026, 11, 1), new DateTime(2026, 11, 30)));
            job.ExportToWS(sap.Url("ZhrWsFaltas"), "pelbevo", "s3cret", job.getAbsencesAOPelbevo(ana, start, end));
            job.ExportToWSExtraHours(sap.Url("ZhrWsHorasextra"), "pelbevo", "s3cret", job.getExtraHoursAOPelbevo(ana, start, end));
            job.ExportToWSCostCenterAllocation(sap.Url("ZhrWsAfetacaocustos"), "pelbevo", "s3cret", job.GetCostCenterAllocationAOPelbevo(ana, start, end));

            Assert.Equal(new[] { "RH1 2026-11-02 2026-11-16 1040 15" }, Posted(sap, "ZhrWsSubDeslocacao", "Pernr", "Begda", "Endda", "Lgart", "Anzhl"));
            // Quantities are posted with a dot and two decimals; the grouped item and the vacation
            // item carry 00:00:00 times.
            Assert.Equal(new[]
            {
                "RH1 0100 2026-12-07 2026-12-07 09:00:00 13:00:00 4.00",
                "RH1 0200 2026-12-09 2026-12-10 00:00:00 00:00:00 16.00",
                "RH1 FER 2026-12-21 2026-12-22 00:00:00 00:00:00 2.00"
            }, Posted(sap, "ZhrWsFaltas", "Pernr", "Subty", "Begda", "Endda", "Beguz", "Enduz", "Stdaz"));
            Assert.Equal(new[] { "RH1 2 2026-12-07 19:00:00 20:00:00 1", "RH1 3 2026-12-07 18:00:00 19:00:00 1" },
                Posted(sap, "ZhrWsHorasextra", "Pernr", "Subty", "Begda", "Beguz", "Enduz", "Anzhl"));
            Assert.Equal(new[] { "RH1 2026-12-07 2026-12-08 C1 CP 66.7", "RH1 2026-12-09 2026-12-09 C1 CS 33.3" },
                Posted(sap, "ZhrWsAfetacaocustos", "Pernr", "Begda", "Endda", "Kbu01", "Kst01", "Kpr01"));
        }

        [Fact]
        public void Refusals_WrongPasswordOrServerErrorKeepNothingAndAShortDisplacementIsNotSent()
        {
            using var sap = SapWebServiceStub.Start(0, "pelbevo", "s3cret");
            sap.AddSchedule("N0918", "Normal 09:00-18:00");
            var logic = Open();
            Displaced(logic, 14);
            logic.LoadDetails();
            var job = new SAP(logic);
            // The quantity is written with a decimal comma, and the final check shows it posted as
            // 4.00.
            var absence = new List<track.application.ViewModels.SapViewModel.SapAbsencePelbevo>
            {
                new() { RhEmployeeNumber = "RH1", ReasonCode = "0100", StartDate = "2026-12-07", EndDate = "2026-12-07", Quantity = "4,00", StartTime = "09:00:00", EndTime = "13:00:00" }
            };

            // A wrong password gives an empty table rather than an exception.
            Assert.Equal(0, job.ImportSchedulesToWS(sap.Url("ZhrWsListagemHorarios"), "pelbevo", "wrong").Rows.Count);
            job.ExportToWS(sap.Url("ZhrWsFaltas"), "pelbevo", "wrong", absence);
            // Absences sent to the extra hours operation are the server-error case, and like the
            // wrong password they leave Received empty.
            job.ExportToWS(sap.Url("ZhrWsHorasextra"), "pelbevo", "s3cret", absence);
            Assert.Empty(sap.Received);
            // With 14 displaced days, one fewer than in the export test, the allocation comes back
            // with no rows, so nothing would be sent.
            Assert.Equal(0, job.GetAllocationPelbevo(TestStart.Ana.ToString(), new DateTime(2026, 11, 1), new DateTime(2026, 11, 30)).Rows.Count);

            // The same list with the right password is recorded, so the earlier calls were refused
            // rather than lost.
            job.ExportToWS(sap.Url("ZhrWsFaltas"), "pelbevo", "s3cret", absence);
            Assert.Equal(new[] { "4.00" }, Posted(sap, "ZhrWsFaltas", "Stdaz"));
        }
    }
}
