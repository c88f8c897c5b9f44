/*
 * Reads fixed-width text files encoded as ISO-8859-1 into DataTables of trimmed strings, and
 * writes rows from such tables into the database through _logic.CrudService. Each importFile
 * method pads every non-empty line to its record length, slices it at fixed offsets and appends
 * one row. Each importDataTable method expects the column names those readers define and returns a
 * count of the rows it handled. Department import also reads and extends the in-memory lists in
 * _logic.AuxiliarTables.Departments and _logic.EmployeeDetails.DepartmentList, so later rows in
 * the same run see departments created by earlier ones.
 */
using System;
using System.Data;
using System.IO;
using System.Text;
using System.Linq;
using track.application.Extensions;
using track.application.Models;
using track.domain;
using track.domain.Entities;

namespace track.application.Logic.ImportExport
{
    public partial class SAP
    {

        #region /* CONTROLES DA INTERFACE */

        //DEPARTAMENTOS

        public int importDataTableEmployeesDepartment(DataTable dtResult)
        { 
            // For every row, the employee is looked up by RhEmployeeNumber from the "number"
            // column and the department by Code from the "code" column. Rows with no match on
            // either are skipped. The count includes each row where both were found, even when
            // reloading the employee by id returns null and nothing is updated.
            int counter = 0;
            for (int i = 0;i< dtResult.Rows.Count;i++)
            { 
                // A DBNull cell turns into an empty string through ToString, so a missing value
                // becomes a lookup for "" rather than an exception.
                var number=dtResult.Rows[i]["number"].ToString();
                var departmentCode=dtResult.Rows[i]["code"].ToString();
                // Only the first match is used, so if several employees share a number, the rest
                // keep their old department.
                var employee = _logic.CrudService.GetByColumn<EmployeeDto>(number,"RhEmployeeNumber").FirstOrDefault();
                if (employee != null)
                {
                    var id = employee.IdEmployees;
                    var department = _logic.CrudService.GetByColumn<DepartmentDto>(departmentCode, "Code").FirstOrDefault();
                    if (department != null)
                    {
                        // The employee is reloaded by IdEmployees, and only IdDepartment is
                        // changed on that reloaded object before Update.
                        var employee2 = _logic.CrudService.Get<EmployeeDto>(id);
                        if (employee2 != null)
                        {
                           employee2.IdDepartment = department.IdDepartment;
                           _logic.CrudService.Update(employee2);
                        }
                        counter++;
                    }
                }
            }
            
            return counter; 

        }

        //ESCALAS

        public DataTable importFileEmployeesScales(string path)
        {
            // All columns are strings; the dates stay as raw text until
            // importDataTableEmployeesScales parses them.
            var dtResult = new DataTable();
            dtResult.Columns.Add("number", typeof(string));
            dtResult.Columns.Add("beginDate", typeof(string));
            dtResult.Columns.Add("endDate", typeof(string));
            dtResult.Columns.Add("code", typeof(string));

            if (dtResult != null)
            {
                dtResult.Rows.Clear();
            }

            //carregar o arquivo texto e atualizar o datatable
            using (var sr = new System.IO.StreamReader(path, Encoding.GetEncoding("iso-8859-1")))
            {
                string line;
                // Reading stops at end of stream, and zero-length lines add no row.
                while ((line = sr.ReadLine()) != null)
                {
                    if (line.Length > 0)
                    {
                        // Padding to 32 characters keeps the four 8-character Substring calls in
                        // range on short lines. For example, a 20-character line gets 12 spaces,
                        // so its last field is blank after Trim. Characters past position 32 are
                        // ignored.
                        line = line.PadRight(32);
                        // The layout is: positions 0–7 number, 8–15 begin date, 16–23 end date,
                        // 24–31 code. The dates must be yyyyMMdd for
                        // importDataTableEmployeesScales.
                        var number = line.Substring(0, 8);
                        var beginDate = line.Substring(8, 8);
                        var endDate = line.Substring(16, 8);
                        var scaleCode = line.Substring(24, 8);

                        // Rows.Add() appends an empty row, and the next lines fill it through
                        // index Count - 1.
                        dtResult.Rows.Add();

                        dtResult.Rows[dtResult.Rows.Count - 1]["number"] = number.Trim();
                        dtResult.Rows[dtResult.Rows.Count - 1]["beginDate"] = beginDate.Trim();
                        dtResult.Rows[dtResult.Rows.Count - 1]["endDate"] = endDate.Trim();
                        dtResult.Rows[dtResult.Rows.Count - 1]["code"] = scaleCode.Trim();

                    }
                }
            }

            return dtResult;

        }

        //ESCALAS

        public int importDataTableEmployeesScales(DataTable dtResult)
        { 
            // Adds an EmployeeProfileDto linking the employee (found by RhEmployeeNumber) to the
            // profile (found by Code) for the row's period. Rows whose period collides with one of
            // the employee's existing periods are skipped. Returns how many links were added.
            int counter = 0;
            for (int i = 0;i< dtResult.Rows.Count;i++)
            { 
                var number=dtResult.Rows[i]["number"].ToString();
                var date=dtResult.Rows[i]["beginDate"].ToString();
                var endDate=dtResult.Rows[i]["endDate"].ToString();
                var scaleCode=dtResult.Rows[i]["code"].ToString();  
                // Dates are parsed as yyyyMMdd, so "20240305" becomes 5 March 2024 at midnight.
                // Parsing happens before any lookup, so even rows for unknown employees need valid
                // dates. A value shorter than 8 characters makes Substring throw, and a date like
                // "20240230" makes the DateTime constructor throw; either exception leaves the
                // method, and later rows are not processed.
                var dateFormatted = new DateTime(Convert.ToInt32(date.Substring(0, 4)), Convert.ToInt32(date.Substring(4, 2)), Convert.ToInt32(date.Substring(6, 2)), 0, 0, 0);
                var endDateFormatted = new DateTime(Convert.ToInt32(endDate.Substring(0, 4)), Convert.ToInt32(endDate.Substring(4, 2)), Convert.ToInt32(endDate.Substring(6, 2)), 0, 0, 0);
                var employee = _logic.CrudService.GetByColumn<EmployeeDto>(number,"RhEmployeeNumber").FirstOrDefault();
                if (employee != null)
                {
                    var id = employee.IdEmployees;
                    var scale = _logic.CrudService.GetByColumn<ProfileDto>(scaleCode, "Code").FirstOrDefault();
                    if (scale != null)
                    {
                        // The first query below finds an existing period that overlaps the new
                        // one: DataInit <= new end and DataEnd >= new begin. For example, an
                        // existing period from 1 to 10 March matches a new one from 5 to 20 March,
                        // since 1 <= 20 and 10 >= 5.
                        var scaleId = scale.IdProfile;
                        //verificar se já existe uma escala com a data de início
                        var scaleExists = _logic.CrudService.GetByFilters<EmployeeProfileDto>
                        (
                            CrudFilter.Equal("IdEmployee", id),
                            CrudFilter.LessThanOrEqual("DataInit", endDateFormatted.Date),
                            CrudFilter.GreaterThanOrEqual("DataEnd", dateFormatted.Date)
                        ).FirstOrDefault();

                        // This query matches an existing period that contains the new end date
                        // itself: DataInit <= new end <= DataEnd.
                        var scaleExists2 = _logic.CrudService.GetByFilters<EmployeeProfileDto>
                        (
                            CrudFilter.Equal("IdEmployee", id),
                            CrudFilter.LessThanOrEqual("DataInit", endDateFormatted.Date),
                            CrudFilter.GreaterThanOrEqual("DataEnd", endDateFormatted.Date)
                        ).FirstOrDefault();


                    // A link is added only when neither query finds a record. Both comparisons are
                    // inclusive, so periods that merely touch also block it: an existing period
                    // ending on 5 March blocks a new one starting on 5 March.
                    if (scaleExists == null && scaleExists2 == null) 
                        {
                            //adicionar na escala do funcionário
                            var result = _logic.CrudService.Add<EmployeeProfileDto>(new EmployeeProfileDto
                            {
                                IdEmployee = id,
                                IdProfile = scaleId,
                                DataInit =dateFormatted,
                                DataEnd = endDateFormatted  
                            });
                            // The count goes up after each Add call; the value Add returns is not
                            // checked.
                            counter++;                            
                         }
                    }
                }
            }
            
            return counter; 

        }

        //DEPARTAMENTOS

        public DataTable importFileDepartments(string path)
        {
            // Builds the code, father and name columns that importDataTableDepartments reads.
            var dtResult = new DataTable();
            dtResult.Columns.Add("code", typeof(string));
            dtResult.Columns.Add("father", typeof(string));
            dtResult.Columns.Add("name", typeof(string));
            

            if (dtResult != null)
            {
                dtResult.Rows.Clear();
            }

            //carregar o arquivo texto e atualizar o datatable
            using (var sr = new System.IO.StreamReader(path, Encoding.GetEncoding("iso-8859-1")))
            {
                string line;
                while ((line = sr.ReadLine()) != null)
                {
                    if (line.Length > 0)
                    {
                        // Padding to 36 keeps Substring in range. The layout is an 8-character
                        // code, an 8-character father code and a 20-character name, so any text
                        // after position 36 is ignored.
                        line = line.PadRight(36);
                        var departmentCode = line.Substring(0, 8);
                        var father = line.Substring(8, 8);
                        var departmentName = line.Substring(16, 20);
                        
                        dtResult.Rows.Add();

                        dtResult.Rows[dtResult.Rows.Count - 1]["code"] = departmentCode.Trim();
                        dtResult.Rows[dtResult.Rows.Count - 1]["father"] = father.Trim();
                        dtResult.Rows[dtResult.Rows.Count - 1]["name"] = departmentName.Trim();

                    }
                }
            }

            return dtResult;

        }

        //DEPARTAMENTOS

        public int importDataTableDepartments(DataTable dtResult)
        { 
            // Creates or renames one department per row. Departments are looked up in the cached
            // _logic.AuxiliarTables.Departments list, not through CrudService. Every row adds one
            // to the count, including rows that change nothing.
            int counter = 0;
            for (int i = 0;i< dtResult.Rows.Count;i++)
            { 
                var departmentCode=dtResult.Rows[i]["code"].ToString();
                var father=dtResult.Rows[i]["father"].ToString();
                var departmentName=dtResult.Rows[i]["name"].ToString();                
                                                          
                // Starts at AppIdentifiers.idDepartment. A father code other than "00000000" that
                // is found in the cached list replaces it with that department's id. The
                // comparison is exact on the trimmed text, so a blank or "0" father code is not
                // treated as "00000000" and is simply looked up.
                Guid deptFather = AppIdentifiers.idDepartment;

                //validar se o father existe e atribuir o id correspondente
                if (father != "00000000")
                {
                    var deptFatherItem = _logic.AuxiliarTables.Departments.FirstOrDefault(x => x.Code == father);
                    if (deptFatherItem != null)
                    {
                        deptFather = deptFatherItem.IdDepartment;
                    }
                }


                // The match is on the exact code. If a code appears twice in the file, the first
                // row creates it and the second row finds that new entry, because successful adds
                // go into this cached list.
                var department = _logic.AuxiliarTables.Departments.FirstOrDefault(x => x.Code == departmentCode);
                if (department == null)
                {
                    department = new DepartmentDto
                    {
                        IdFather = AppIdentifiers.idDepartment, //todas as clínicas serão filhos do departamento principal
                        Name = departmentName,
                        Code=departmentCode                            
                    };
                    
                    // The new department enters both cached lists only when Add returns true.
                    // After a failed insert, a later row with the same code tries to create it
                    // again.
                    if(_logic.CrudService.Add(department))   
                    {
                        _logic.EmployeeDetails.DepartmentList.Add(department);
                        _logic.AuxiliarTables.Departments.Add(department);
                    }
                }
                else
                {
                    // Only a change of name causes a write. For an existing department, the father
                    // code is not compared here.
                    if (department.Name != departmentName) //quando se trata da mesma clínica
                    {
                        department.Name = departmentName;
                        _logic.CrudService.Update(department);
                        
                        //Atualiza o nome nos outros lugares
                        var listedDepartment = _logic.EmployeeDetails.DepartmentList.FirstOrDefault(d => d.IdDepartment == department.IdDepartment);
                        // The matching entry in EmployeeDetails.DepartmentList, found by
                        // IdDepartment, is refreshed with UpdateFrom so that list shows the new
                        // name as well.
                        if (listedDepartment != null)
                        {
                            listedDepartment.UpdateFrom(department);
                        }
                    }
                } 
                counter++;
            }
            return counter; 

        }

       
        //ESCALAS
        public DataTable importFileSchedules(string path)
        {
            // Every field is kept as a trimmed string; importDataTableSchedules does the numeric
            // and time parsing.
            var dtResult = new DataTable();
            dtResult.Columns.Add("code", typeof(string));
            dtResult.Columns.Add("name", typeof(string));
            dtResult.Columns.Add("beginDate", typeof(string));
            dtResult.Columns.Add("endDate", typeof(string));
            dtResult.Columns.Add("workHours", typeof(string));
            dtResult.Columns.Add("entryHour", typeof(string));
            dtResult.Columns.Add("exitHour", typeof(string));
            dtResult.Columns.Add("breakCode", typeof(string));
            dtResult.Columns.Add("breakEntry", typeof(string));
            dtResult.Columns.Add("breakExit", typeof(string));
            dtResult.Columns.Add("breakDuration", typeof(string));
            
            if (dtResult != null)
            {
                dtResult.Rows.Clear();
            }

            //carregar o arquivo texto e atualizar o datatable
            using (var sr = new System.IO.StreamReader(path, Encoding.GetEncoding("iso-8859-1")))
            {
                string line;
                while ((line = sr.ReadLine()) != null)
                {
                    if (line.Length > 0)
                    {
                        // Padding to 83 covers the full layout: code 0–3, name 4–18, begin date
                        // 19–26, end date 27–34, hours per cycle 35–44, entry 45–50, exit 51–56,
                        // break code 57–60, break entry 61–66, break exit 67–72, break duration
                        // 73–82.
                        line = line.PadRight(83);
                        var code = line.Substring(0, 4);
                        var name = line.Substring(4, 15);
                        var beginDate = line.Substring(19, 8);
                        var endDate = line.Substring(27, 8);
                        var hoursPerCycle = line.Substring(35, 10);
                        var entryHour = line.Substring(45, 6);
                        var exitHour = line.Substring(51, 6);
                        var breakCode = line.Substring(57, 4);
                        var breakEntry = line.Substring(61, 6);
                        var breakExit = line.Substring(67, 6);
                        var breakDuration = line.Substring(73, 10);

                        
                        dtResult.Rows.Add();
                        dtResult.Rows[dtResult.Rows.Count - 1]["code"] = code.Trim();
                        dtResult.Rows[dtResult.Rows.Count - 1]["name"] = name.Trim();
                        dtResult.Rows[dtResult.Rows.Count - 1]["beginDate"] = beginDate.Trim();
                        dtResult.Rows[dtResult.Rows.Count - 1]["endDate"] = endDate.Trim();
                        dtResult.Rows[dtResult.Rows.Count - 1]["workHours"] = hoursPerCycle.Trim();
                        dtResult.Rows[dtResult.Rows.Count - 1]["entryHour"] = entryHour.Trim();
                        dtResult.Rows[dtResult.Rows.Count - 1]["exitHour"] = exitHour.Trim();
                        dtResult.Rows[dtResult.Rows.Count - 1]["breakCode"] = breakCode.Trim();
                        dtResult.Rows[dtResult.Rows.Count - 1]["breakEntry"] = breakEntry.Trim();
                        dtResult.Rows[dtResult.Rows.Count - 1]["breakExit"] = breakExit.Trim();
                        dtResult.Rows[dtResult.Rows.Count - 1]["breakDuration"] = breakDuration.Trim();
                        

                    }
                }
            }

            return dtResult;

        }

        public int importDataTableSchedules(DataTable dtResult)
        { 
            // Each row creates or overwrites the ScheduleDto with the row's Code, then gives it
            // one lunch break built from the row's break fields. Returns the number of rows for
            // which a break was written.
            int counter = 0;
            for (int i = 0;i< dtResult.Rows.Count;i++)
            { 
                var code=dtResult.Rows[i]["code"].ToString();
                var name=dtResult.Rows[i]["name"].ToString();
                var workHours=dtResult.Rows[i]["workHours"].ToString();
                var entryHour=dtResult.Rows[i]["entryHour"].ToString();
                var exitHour=dtResult.Rows[i]["exitHour"].ToString();
                var breakEntry=dtResult.Rows[i]["breakEntry"].ToString();
                var breakExit=dtResult.Rows[i]["breakExit"].ToString();
                var breakDuration=dtResult.Rows[i]["breakDuration"].ToString();


                // A blank name falls back to the code.
                if (name=="") { name = code;}
                // "0" means no schedule with this code exists yet. Otherwise this holds the found
                // IdSchedules as text, which is turned back into a Guid with Guid.Parse later.
                var idSchedule = "0";
                var schedule = _logic.CrudService.GetByColumn<ScheduleDto>(code,"Code").FirstOrDefault();                
                if (schedule != null)
                {
                    idSchedule = schedule.IdSchedules.ToString();
                }

                //Handling MinWorkHours                 
                string[] strArrayHours = workHours.Split(new char[] { '.' });
                // workHours is hours and hundredths separated by '.'. For example, "8.50" splits
                // into "8" and "50", and 50*60/100 = 30 gives 08:30. With integer division, "8.75"
                // gives 45 minutes and "8.5" gives 5*60/100 = 3 minutes. A value without '.'
                // yields a one-element array, and reading index 1 then throws.
                string h = strArrayHours[0];
                string m = strArrayHours[1];

                // All parsed times use the fixed date 2001-01-01, so only their time parts differ.
                DateTime date = new DateTime(2001, 1, 1, Convert.ToInt32(h), Convert.ToInt32(m)*60/100, 0);

                //Handling entryHour
                int ehh = Convert.ToInt32(entryHour.Substring(0,2));
                // Entry hour is HHmmss, so "073000" gives 07:30:00; a value shorter than six
                // characters makes Substring throw.
                int ehm = Convert.ToInt32(entryHour.Substring(2,2));
                int ehs= Convert.ToInt32(entryHour.Substring(4,2));

                // DateTime accepts hours 0–23 only, so an hour of 24 such as "240000" is stored as
                // 23:59:59 rather than throwing.
                if (ehh == 24)
                {
                    ehh = 23;
                    ehm = 59;
                    ehs = 59;
                }

                DateTime eh = new DateTime(2001, 1, 1, ehh, ehm, ehs);

                //Handling exitHour
                int xhh = Convert.ToInt32(exitHour.Substring(0, 2));
                // The exit hour uses the same HHmmss layout as the entry hour.
                int xhm = Convert.ToInt32(exitHour.Substring(2, 2));
                int xhs = Convert.ToInt32(exitHour.Substring(4, 2));

                // The same clamp applies: hour 24 becomes 23:59:59.
                if (xhh == 24)
                {
                    xhh = 23;
                    xhm = 59;
                    xhs = 59;
                }

                DateTime xh = new DateTime(2001, 1, 1, xhh, xhm, xhs);


                //converting dd.dd in break_duration to a valid time
                string[] strArray = breakDuration.Split(new char[] { '.' });
                // Break duration uses the same hours.hundredths form as workHours: "1.00" gives
                // 01:00 and "0.50" gives 00:30. It also throws when there is no '.'.
                string str1 = strArray[0];
                string str2 = strArray[1];
                DateTime thisBreakDuration = new DateTime(2001, 1, 1, Convert.ToInt32(str1), Convert.ToInt32(str2)*60/100, 0);

                //Handling breakEntry
                int bhh = Convert.ToInt32(breakEntry.Substring(0, 2));
                // The break entry is HHmmss, parsed the same way as the entry hour.
                int bhm = Convert.ToInt32(breakEntry.Substring(2, 2));
                int bhs = Convert.ToInt32(breakEntry.Substring(4, 2));

                // Hour 24 is clamped to 23:59:59 here too.
                if (bhh == 24)
                {
                    bhh = 23;
                    bhm = 59;
                    bhs = 59;
                }

                DateTime breakIn = new DateTime(2001, 1, 1, bhh, bhm, bhs);

                //Handling breakExit
                int bxh = Convert.ToInt32(breakExit.Substring(0, 2));
                // The break exit is HHmmss as well.
                int bxm = Convert.ToInt32(breakExit.Substring(2, 2));
                int bxs = Convert.ToInt32(breakExit.Substring(4, 2));

                // The same hour-24 clamp applies before building breakOut.
                if (bxh == 24)
                {
                    bxh = 23;
                    bxm = 59;
                    bxs = 59;
                }

                DateTime breakOut = new DateTime(2001, 1, 1, bxh, bxm, bxs);

                // Create path: no schedule with this code was found earlier in this row.
                if (idSchedule == "0")
                {
                    // The name, code, minimum hours and entry/exit times come from the row, and
                    // every other field gets a fixed default. The DateTime.Now.Date fields take
                    // the day the import runs.
                    var newSchedule = new ScheduleDto
                        {
                            Name = name,
                            MinWorkHours = date,
                            EntryHour = eh,
                            ExitHour = xh,
                            StartEntryHour = new DateTime(2001, 1, 1, 4, 0, 0),
                    StopEntryHour = new DateTime(2001, 1, 1, 0, 5, 0),
                    StartExitHour = new DateTime(2001, 1, 1, 0, 5, 0),
                    StopExitHour = new DateTime(2001, 1, 1, 1, 0, 0),
                    Isento = false,
                    Color = "White",
                    MinEmpQuant = 0,
                    MaxEmpQuant = 0,
                    Abbreviation = "",
                    TextColor = "Black",
                    IgnoreBreakHours = false,
                    WeekSchedule = false,
                    MinWeekWorkHours = new DateTime(2001, 1, 1, 0, 0, 0),
                    HourToChangeDay = new DateTime(2001, 1, 1, 1, 0, 0),
                    StartPreviousDay = false,
                    Code = code,
                    IsentoBreakTime = new DateTime(2001, 1, 1, 1, 0, 0),
                    Fixed1 = false,
                    FixedStart1 = DateTime.Now.Date,
                    FixedStop1 = DateTime.Now.Date,
                    Fixed2 = false,
                    FixedStart2 = DateTime.Now.Date,
                    FixedStop2 = DateTime.Now.Date,
                    NotDiscountBreakIfWorkLessThan = DateTime.Now.Date,
                    AvailableToAllDepartments = true,
                    Enabled = true,
                    WeeklyComplementaryBreak = false,
                    WeeklyRequiredBreak = false,
                    ToleranceWeekIsento = DateTime.Now.Date,
                    MonthIsento = false,
                    MinMonthWorkHours = DateTime.Now.Date,
                    ToleranceMonthIsento = DateTime.Now.Date,
                    CountAsNightHours = false
                };

                    _logic.CrudService.Add(newSchedule);

                    // The id is read from newSchedule after Add, so the break is linked to
                    // whatever IdSchedules the object holds at that point.
                    var scheduleInsertedId = newSchedule.IdSchedules.ToString();    //via codigo

                    // The break and its link are written, and the row counted, only when that id
                    // text is not "-1"; Guid.Parse turns it back into a Guid.
                    if (scheduleInsertedId != "-1")                                 //via codigo
                    {

                        var newBreak = new BreakDto
                        {                            
                            IdSchedules = Guid.Parse(scheduleInsertedId),
                            BreakType = AppIdentifiers.idBreakTypeLunch,
                            Duration = thisBreakDuration,
                            EntryHour = breakIn,
                            ExitHour = breakOut,
                            StartExitHour = new DateTime(0),
                            StopExitHour = new DateTime(0),
                            StartEntryHour = new DateTime(0),
                            StopEntryHour = new DateTime(0),
                            CountToRemoveLunchHour = true, //valor recuperado do backup
                            ProccessTimeAndMovs = false //valor recuperado do backup
                        };


                        // The break is added before its ScheduleBreakDto link, because the link
                        // takes IdBreaks from newBreak after that Add.
                        _logic.CrudService.Add(newBreak);
                        _logic.CrudService.Add(new ScheduleBreakDto() { IdSchedules = Guid.Parse(scheduleInsertedId), IdBreaks = newBreak.IdBreaks });

                        // The counter is incremented only inside this branch, so a schedule whose
                        // id reads "-1" is still saved but is not counted.
                        counter++;

                    }
                }
                else
                {
                  
                    // Reloads the schedule by the id found earlier in this row. If it returns
                    // null, result stays -1 and the row writes nothing more.
                    var thisSchedule = _logic.CrudService.Get<ScheduleDto>(Guid.Parse(idSchedule));

                    
                    // result acts as a flag: it stays -1 unless the schedule was found and
                    // updated.
                    int result = -1;

                    if (thisSchedule != null)
                    {
                        // Every field is overwritten with the same values the create path uses. As
                        // a result, edits made to an imported schedule, such as Color or
                        // Abbreviation, are reset to these defaults on each import.
                        thisSchedule.Name = name;
                        thisSchedule.MinWorkHours = date;
                        thisSchedule.EntryHour = eh;
                        thisSchedule.ExitHour = xh;
                        thisSchedule.StartEntryHour = new DateTime(2001, 1, 1, 4, 0, 0);
                        thisSchedule.StopEntryHour = new DateTime(2001, 1, 1, 0, 5, 0);
                        thisSchedule.StartExitHour = new DateTime(2001, 1, 1, 0, 5, 0);
                        thisSchedule.StopExitHour = new DateTime(2001, 1, 1, 1, 0, 0);
                        thisSchedule.Isento = false;
                        thisSchedule.Color = "White";
                        thisSchedule.MinEmpQuant = 0;
                        thisSchedule.MaxEmpQuant = 0;
                        thisSchedule.Abbreviation = "";
                        thisSchedule.TextColor = "Black";
                        thisSchedule.IgnoreBreakHours = false;
                        thisSchedule.WeekSchedule = false;
                        thisSchedule.MinWeekWorkHours = new DateTime(2001, 1, 1, 0, 0, 0);
                        thisSchedule.HourToChangeDay = new DateTime(2001, 1, 1, 1, 0, 0);
                        thisSchedule.StartPreviousDay = false;
                        thisSchedule.Code = code;
                        thisSchedule.IsentoBreakTime = new DateTime(2001, 1, 1, 1, 0, 0);
                        thisSchedule.Fixed1 = false;
                        thisSchedule.FixedStart1 = DateTime.Now.Date;
                        thisSchedule.FixedStop1 = DateTime.Now.Date;
                        thisSchedule.Fixed2 = false;
                        thisSchedule.FixedStart2 = DateTime.Now.Date;
                        thisSchedule.FixedStop2 = DateTime.Now.Date;
                        thisSchedule.NotDiscountBreakIfWorkLessThan = DateTime.Now.Date;
                        thisSchedule.AvailableToAllDepartments = true;
                        thisSchedule.Enabled = true;
                        thisSchedule.WeeklyComplementaryBreak = false;
                        thisSchedule.WeeklyRequiredBreak = false;
                        thisSchedule.ToleranceWeekIsento = DateTime.Now.Date;
                        thisSchedule.MonthIsento = false;
                        thisSchedule.MinMonthWorkHours = DateTime.Now.Date;
                        thisSchedule.ToleranceMonthIsento = DateTime.Now.Date;
                        thisSchedule.CountAsNightHours = false;

                
                        _logic.CrudService.Update(thisSchedule);

                        result = 0;
                    }

                    if (result != -1)
                    {                        

                        // The schedule's existing breaks are fetched so they can be removed. All
                        // ScheduleBreakDto rows for the schedule are deleted in one call first,
                        // then each break is deleted by its id.
                        var breaks = _logic.CrudService.GetByColumn<BreakDto>(Guid.Parse(idSchedule), "IdSchedules", CrudOrderBy.Ascending("ExitHour"));

                        // When the schedule has no breaks, deletion is skipped, but the new break
                        // below is still added.
                        if (breaks != null && breaks.Count > 0)
                        {
                            _logic.CrudService.DeleteByColumn<ScheduleBreakDto>(Guid.Parse(idSchedule),"IdSchedules");
                            for (int k1 = 0; k1 < breaks.Count; k1++)
                            {
                                var id = breaks[k1].IdBreaks.ToString();
                                _logic.CrudService.Delete<BreakDto>(Guid.Parse(id));
                            }
                        }

                            // This is the same lunch break as in the create path, linked to the
                            // existing schedule id in place of the deleted breaks.
                            var breakSave = new BreakDto
                            {                            
                                IdSchedules = Guid.Parse(idSchedule),
                                BreakType = AppIdentifiers.idBreakTypeLunch,
                                Duration = thisBreakDuration,
                                EntryHour = breakIn,
                                ExitHour = breakOut,
                                StartExitHour = new DateTime(0),
                                StopExitHour = new DateTime(0),
                                StartEntryHour = new DateTime(0),
                                StopEntryHour = new DateTime(0),
                                CountToRemoveLunchHour = true, //valor recuperado do backup
                                ProccessTimeAndMovs = false //valor recuperado do backup
                            };

                            _logic.CrudService.Add(breakSave);
                            _logic.CrudService.Add(new ScheduleBreakDto() { IdSchedules = Guid.Parse(idSchedule), IdBreaks = breakSave.IdBreaks });                            
                            // Rows on the update path are counted once their schedule was found
                            // and updated.
                            counter++;               
                    }
                }
            }
            
            return counter; 

        }
        //ESCALAS
        public DataTable importFileScales(string path)
        {
            // Builds the table of scale lines: a code, a seq value, seven fields from seg to dom
            // and a name.
            var dtResult = new DataTable();
            dtResult.Columns.Add("code", typeof(string));
            dtResult.Columns.Add("seq", typeof(string));
            dtResult.Columns.Add("seg", typeof(string));
            dtResult.Columns.Add("ter", typeof(string));
            dtResult.Columns.Add("qua", typeof(string));
            dtResult.Columns.Add("qui", typeof(string));
            dtResult.Columns.Add("sex", typeof(string));
            dtResult.Columns.Add("sab", typeof(string));
            dtResult.Columns.Add("dom", typeof(string));
            dtResult.Columns.Add("name", typeof(string));

            if (dtResult != null)
            {
                dtResult.Rows.Clear();
            }

            //carregar o arquivo texto e atualizar o datatable
            using (var sr = new System.IO.StreamReader(path, Encoding.GetEncoding("iso-8859-1")))
            {
                string line;
                while ((line = sr.ReadLine()) != null)
                {
                    if (line.Length > 0)
                    {
                        // 59 = 8 for the code + 3 for seq + 7 × 4 for seg to dom + 20 for the
                        // name, so padding keeps every Substring in range.
                        line = line.PadRight(59);
                        var code = line.Substring(0, 8);
                        var seq = line.Substring(8, 3);
                        var seg = line.Substring(11, 4);
                        var ter = line.Substring(15, 4);
                        var qua = line.Substring(19, 4);
                        var qui = line.Substring(23, 4);
                        var sex = line.Substring(27, 4);
                        var sab = line.Substring(31, 4);
                        var dom = line.Substring(35, 4); 
                        // The name is the last 20 characters of the record, and text after
                        // position 59 is ignored.
                        var name = line.Substring(39, 20);

                        
                        dtResult.Rows.Add();
                        dtResult.Rows[dtResult.Rows.Count - 1]["code"] = code.Trim();
                        dtResult.Rows[dtResult.Rows.Count - 1]["seq"] = seq.Trim();
                        dtResult.Rows[dtResult.Rows.Count - 1]["seg"] = seg.Trim();
                        dtResult.Rows[dtResult.Rows.Count - 1]["ter"] = ter.Trim();
                        dtResult.Rows[dtResult.Rows.Count - 1]["qua"] = qua.Trim();
                        dtResult.Rows[dtResult.Rows.Count - 1]["qui"] = qui.Trim();
                        dtResult.Rows[dtResult.Rows.Count - 1]["sex"] = sex.Trim();
                        dtResult.Rows[dtResult.Rows.Count - 1]["sab"] = sab.Trim();
                        dtResult.Rows[dtResult.Rows.Count - 1]["dom"] = dom.Trim();
                        dtResult.Rows[dtResult.Rows.Count - 1]["name"] =name.Trim();

                    }
                }
            }

            return dtResult;

        }

        #endregion



 
    }
}
