/*
 * Imports HR data from fixed-width text and DataTables into the application's profiles, month
 * schedules, departments, career functions and superior links, all through _logic.CrudService.
 * importFileOrganizationalData turns a fixed-width file into a DataTable of trimmed string
 * columns. importDataTableOrganizationalData reads that table back by the same column names, so
 * the two are meant to run in that order and their column names must stay in step.
 * importDataTableScales works from a table with a profile code, a name and seven weekday schedule
 * codes, and expands it into one month schedule per profile per month. Each importer works row by
 * row: it looks records up by code, name or employee number, creates the ones it cannot find and
 * overwrites existing assignments.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.Design;
using System.IO;
using System.Linq;
using System.Text;
using track.application.Interfaces;
using track.application.Logic;
using track.application.Logic.ImportExport;
using track.application.Models;
using track.domain;
using track.domain.Entities;
using track.infrastructure.logging;
using track.resources.Resources;
using System.Data;
using System.Globalization;

namespace track.application.Logic.ImportExport
{
    public partial class SAP
    {
        /// <summary>
        /// Turns each row (a profile code and the schedule codes for each weekday) into month
        /// schedules covering the current year through ten years ahead, creating or renaming the
        /// profile first. Returns how many months it wrote; an empty table returns 0 and writes
        /// nothing.
        /// </summary>
        public int importDataTableScales(DataTable dtResult)
        {

            // Incremented once per month written, across all rows, so one row can add up to 11
            // years × 12 months = 132.
            int aux = 0;
            for (int i = 0; i < dtResult.Rows.Count; i++)
            {
                // Each weekday column holds a schedule Code, not an id; the switch below fills
                // Mondays from seg, Tuesdays from ter and so on, through Sundays from dom.
                string code = dtResult.Rows[i]["code"].ToString();
                string seg = dtResult.Rows[i]["seg"].ToString();
                string ter = dtResult.Rows[i]["ter"].ToString();
                string qua = dtResult.Rows[i]["qua"].ToString();
                string qui = dtResult.Rows[i]["qui"].ToString();
                string sex = dtResult.Rows[i]["sex"].ToString();
                string sab = dtResult.Rows[i]["sab"].ToString();
                string dom = dtResult.Rows[i]["dom"].ToString();
                string name = dtResult.Rows[i]["name"].ToString();
                // A row with no name still gets a usable profile name by reusing its code.
                if(name == "")
                {
                    name = code;
                }

                // Profiles are matched only by Code, so a name change in the file renames the
                // existing profile rather than creating a second one.
                ProfileDto tmpProfile = _logic.AuxiliarTables.Profiles.FirstOrDefault(x => x.Code == code);
                if (tmpProfile == null)
                {
                    // New profiles get empty strings for the two middle arguments and true for
                    // both flags.
                    tmpProfile = _logic.Core.AddProfileDto(name, "", "", code, true, true);
                }
                else { 
                    // The rename is saved, and then also copied into the matching entry of
                    // EmployeeDetails.ProfileList, so that list shows the new name without being
                    // reloaded.
                    tmpProfile.Name = name;
                    _logic.CrudService.Update<ProfileDto>(tmpProfile);

                    ProfileDto tmpProfilex = _logic.EmployeeDetails.ProfileList.FirstOrDefault(x => x.Code == code);
                    if(tmpProfilex != null)
                    {
                        tmpProfilex.Name = name;
                    }
                }

                // Guards the schedule work in case AddProfileDto gave back no profile; without a
                // profile id no month link can be written.
                if(tmpProfile != null)
                {

                    // The range is inclusive, so the loop below covers 11 years, for example 2025
                    // through 2035.
                    int year = DateTime.Now.Year;
                    int yearEnd = year + 10;

                    // Each weekday starts with the AppIdentifiers.idSchedules default and keeps it
                    // when its code matches no schedule, so an empty or unknown code still yields
                    // a parsable Guid.
                    string idSchedules1 = AppIdentifiers.idSchedules.ToString();
                    string idSchedules2 = AppIdentifiers.idSchedules.ToString();
                    string idSchedules3 = AppIdentifiers.idSchedules.ToString();
                    string idSchedules4 = AppIdentifiers.idSchedules.ToString();
                    string idSchedules5 = AppIdentifiers.idSchedules.ToString();
                    string idSchedules6 = AppIdentifiers.idSchedules.ToString();
                    string idSchedules7 = AppIdentifiers.idSchedules.ToString();


                    // Only the first schedule whose Code matches is used; seven separate lookups
                    // run per row, one for each weekday.
                    ScheduleDto tmpSchedule = _logic.CrudService.GetByColumn<ScheduleDto>(seg, "Code").FirstOrDefault();
                    if (tmpSchedule != null)
                    {
                        idSchedules1 = tmpSchedule.IdSchedules.ToString();
                    }
                    tmpSchedule = _logic.CrudService.GetByColumn<ScheduleDto>(ter, "Code").FirstOrDefault();
                    if (tmpSchedule != null)
                    {
                        idSchedules2 = tmpSchedule.IdSchedules.ToString();
                    }
                    tmpSchedule = _logic.CrudService.GetByColumn<ScheduleDto>(qua, "Code").FirstOrDefault();
                    if (tmpSchedule != null)
                    {
                        idSchedules3 = tmpSchedule.IdSchedules.ToString();
                    }
                    tmpSchedule = _logic.CrudService.GetByColumn<ScheduleDto>(qui, "Code").FirstOrDefault();
                    if (tmpSchedule != null)
                    {
                        idSchedules4 = tmpSchedule.IdSchedules.ToString();
                    }
                    tmpSchedule = _logic.CrudService.GetByColumn<ScheduleDto>(sex, "Code").FirstOrDefault();
                    if (tmpSchedule != null)
                    {
                        idSchedules5 = tmpSchedule.IdSchedules.ToString();
                    }
                    tmpSchedule = _logic.CrudService.GetByColumn<ScheduleDto>(sab, "Code").FirstOrDefault();
                    if (tmpSchedule != null)
                    {
                        idSchedules6 = tmpSchedule.IdSchedules.ToString();
                    }
                    tmpSchedule = _logic.CrudService.GetByColumn<ScheduleDto>(dom, "Code").FirstOrDefault();
                    if (tmpSchedule != null)
                    {
                        idSchedules7 = tmpSchedule.IdSchedules.ToString();
                    }

                    // Every profile row rewrites all 132 months in the range, whether or not its
                    // schedules changed.
                    while (year <= yearEnd) //year
                    {
                        for (int month = 1; month < 13; month++) //Month
                        {
                            // "0" means this profile has no month schedule yet for this year and
                            // month; otherwise it holds the id of the linked MonthSchedule.
                            string idMonthScheduleExists = "0";
                            ProfileMonthScheduleDto profileMonthScheduleDto = _logic.CrudService.GetByFilters<ProfileMonthScheduleDto>(
                                CrudFilter.Equal("IdProfile", tmpProfile.IdProfile),
                                CrudFilter.Equal("Month", month),
                                CrudFilter.Equal("Year", year)
                                ).FirstOrDefault();

                            if(profileMonthScheduleDto != null)
                            {
                                idMonthScheduleExists = profileMonthScheduleDto.IdMonthSchedules.ToString();
                            }

                            // Slot day-1 holds the schedule id for that day of the month; all 31
                            // slots are filled so the Day1..Day31 assignments below can always
                            // parse them.
                            string[] idSchedulesArr = new string[31];
                            for (int day = 1; day < 32; day++) //Day
                            {
                                try
                                {
                                    // Days past the end of the month make the DateTime constructor
                                    // throw, which sends control to the catch.
                                    DateTime currentDate = new DateTime(year, month, day);
                                    switch (currentDate.DayOfWeek)
                                    {
                                        case DayOfWeek.Monday:
                                            idSchedulesArr[day - 1] = idSchedules1;
                                            break;
                                        case DayOfWeek.Tuesday:
                                            idSchedulesArr[day - 1] = idSchedules2;
                                            break;
                                        case DayOfWeek.Wednesday:
                                            idSchedulesArr[day - 1] = idSchedules3;
                                            break;
                                        case DayOfWeek.Thursday:
                                            idSchedulesArr[day - 1] = idSchedules4;
                                            break;
                                        case DayOfWeek.Friday:
                                            idSchedulesArr[day - 1] = idSchedules5;
                                            break;
                                        case DayOfWeek.Saturday:
                                            idSchedulesArr[day - 1] = idSchedules6;
                                            break;
                                        case DayOfWeek.Sunday:
                                            idSchedulesArr[day - 1] = idSchedules7;
                                            break;
                                        default:
                                            AppLog.Log.Error("import scales unable to identify day of week!", null);
                                            break;
                                    }
                                }
                                catch
                                {
                                    // Days that do not exist in the month get the default schedule
                                    // id. For February 2025, days 29, 30 and 31 take this path and
                                    // the other 28 follow their weekday.
                                    idSchedulesArr[day - 1] = AppIdentifiers.idSchedules.ToString();
                                }
                            }

                            // A MonthSchedule can be linked to several profiles. Editing it in
                            // place would change every profile that shares it, so this checks how
                            // many links point to it.
                            if (idMonthScheduleExists != "0")
                            {
                                List<ProfileMonthScheduleDto> profileMonthSchedule = _logic.CrudService.GetByColumn<ProfileMonthScheduleDto>(Guid.Parse(idMonthScheduleExists), "IdMonthSchedules").ToList();
                                if (profileMonthSchedule != null && profileMonthSchedule.Count > 1)
                                {
                                    // Deletes every link to the shared MonthSchedule, this
                                    // profile's included, and then re-adds only the links of the
                                    // other profiles. They keep the old schedule and this profile
                                    // is detached from it.
                                    _logic.CrudService.DeleteByColumn<ProfileMonthScheduleDto>(Guid.Parse(idMonthScheduleExists), "IdMonthSchedules");
                                    foreach (var other in profileMonthSchedule.Where(x => x.IdProfile != tmpProfile.IdProfile))
                                    {
                                        _logic.CrudService.Add(new ProfileMonthScheduleDto { Year = other.Year, Month = other.Month, IdProfile = other.IdProfile, IdMonthSchedules = other.IdMonthSchedules });
                                    }
                                    // Resetting to "0" sends this profile down the create branch,
                                    // so it gets a MonthSchedule of its own.
                                    idMonthScheduleExists = "0";
                                }
                            }


                            if (idMonthScheduleExists == "0")
                            {
                                // A fresh MonthSchedule built from the 31 slots, parsed from their
                                // string form.
                                MonthScheduleDto tmpMonthSchedule = new MonthScheduleDto
                                {
                                    Day1 = Guid.Parse(idSchedulesArr[0]),
                                    Day2 = Guid.Parse(idSchedulesArr[1]),
                                    Day3 = Guid.Parse(idSchedulesArr[2]),
                                    Day4 = Guid.Parse(idSchedulesArr[3]),
                                    Day5 = Guid.Parse(idSchedulesArr[4]),
                                    Day6 = Guid.Parse(idSchedulesArr[5]),
                                    Day7 = Guid.Parse(idSchedulesArr[6]),
                                    Day8 = Guid.Parse(idSchedulesArr[7]),
                                    Day9 = Guid.Parse(idSchedulesArr[8]),
                                    Day10 = Guid.Parse(idSchedulesArr[9]),
                                    Day11 = Guid.Parse(idSchedulesArr[10]),
                                    Day12 = Guid.Parse(idSchedulesArr[11]),
                                    Day13 = Guid.Parse(idSchedulesArr[12]),
                                    Day14 = Guid.Parse(idSchedulesArr[13]),
                                    Day15 = Guid.Parse(idSchedulesArr[14]),
                                    Day16 = Guid.Parse(idSchedulesArr[15]),
                                    Day17 = Guid.Parse(idSchedulesArr[16]),
                                    Day18 = Guid.Parse(idSchedulesArr[17]),
                                    Day19 = Guid.Parse(idSchedulesArr[18]),
                                    Day20 = Guid.Parse(idSchedulesArr[19]),
                                    Day21 = Guid.Parse(idSchedulesArr[20]),
                                    Day22 = Guid.Parse(idSchedulesArr[21]),
                                    Day23 = Guid.Parse(idSchedulesArr[22]),
                                    Day24 = Guid.Parse(idSchedulesArr[23]),
                                    Day25 = Guid.Parse(idSchedulesArr[24]),
                                    Day26 = Guid.Parse(idSchedulesArr[25]),
                                    Day27 = Guid.Parse(idSchedulesArr[26]),
                                    Day28 = Guid.Parse(idSchedulesArr[27]),
                                    Day29 = Guid.Parse(idSchedulesArr[28]),
                                    Day30 = Guid.Parse(idSchedulesArr[29]),
                                    Day31 = Guid.Parse(idSchedulesArr[30])
                                };
                                _logic.CrudService.Add(tmpMonthSchedule);
                                // The new schedule's id is read from the object after Add and then
                                // used as the link's IdMonthSchedules.
                                string auxMonthScheduleId = tmpMonthSchedule.IdMonthSchedules.ToString();

                                if (tmpProfile.IdProfile.ToString() != "-1" && auxMonthScheduleId != "-1")
                                {
                                    _logic.CrudService.Add(new ProfileMonthScheduleDto
                                    {
                                        Year = year,
                                        Month = month,
                                        IdProfile = tmpProfile.IdProfile,
                                        IdMonthSchedules = Guid.Parse(auxMonthScheduleId)
                                    });
                                    // In this branch a month is counted only when the profile link
                                    // is added.
                                    aux++;
                                }
                            }
                            else
                            {
                                // A schedule linked only to this profile is updated in place, and
                                // its existing link stays as it is.
                                MonthScheduleDto tmpMonthSchedule = _logic.CrudService.Get<MonthScheduleDto>(Guid.Parse(idMonthScheduleExists));
                                if (tmpMonthSchedule != null)
                                {
                                    tmpMonthSchedule.Day1 = Guid.Parse(idSchedulesArr[0]);
                                    tmpMonthSchedule.Day2 = Guid.Parse(idSchedulesArr[1]);
                                    tmpMonthSchedule.Day3 = Guid.Parse(idSchedulesArr[2]);
                                    tmpMonthSchedule.Day4 = Guid.Parse(idSchedulesArr[3]);
                                    tmpMonthSchedule.Day5 = Guid.Parse(idSchedulesArr[4]);
                                    tmpMonthSchedule.Day6 = Guid.Parse(idSchedulesArr[5]);
                                    tmpMonthSchedule.Day7 = Guid.Parse(idSchedulesArr[6]);
                                    tmpMonthSchedule.Day8 = Guid.Parse(idSchedulesArr[7]);
                                    tmpMonthSchedule.Day9 = Guid.Parse(idSchedulesArr[8]);
                                    tmpMonthSchedule.Day10 = Guid.Parse(idSchedulesArr[9]);
                                    tmpMonthSchedule.Day11 = Guid.Parse(idSchedulesArr[10]);
                                    tmpMonthSchedule.Day12 = Guid.Parse(idSchedulesArr[11]);
                                    tmpMonthSchedule.Day13 = Guid.Parse(idSchedulesArr[12]);
                                    tmpMonthSchedule.Day14 = Guid.Parse(idSchedulesArr[13]);
                                    tmpMonthSchedule.Day15 = Guid.Parse(idSchedulesArr[14]);
                                    tmpMonthSchedule.Day16 = Guid.Parse(idSchedulesArr[15]);
                                    tmpMonthSchedule.Day17 = Guid.Parse(idSchedulesArr[16]);
                                    tmpMonthSchedule.Day18 = Guid.Parse(idSchedulesArr[17]);
                                    tmpMonthSchedule.Day19 = Guid.Parse(idSchedulesArr[18]);
                                    tmpMonthSchedule.Day20 = Guid.Parse(idSchedulesArr[19]);
                                    tmpMonthSchedule.Day21 = Guid.Parse(idSchedulesArr[20]);
                                    tmpMonthSchedule.Day22 = Guid.Parse(idSchedulesArr[21]);
                                    tmpMonthSchedule.Day23 = Guid.Parse(idSchedulesArr[22]);
                                    tmpMonthSchedule.Day24 = Guid.Parse(idSchedulesArr[23]);
                                    tmpMonthSchedule.Day25 = Guid.Parse(idSchedulesArr[24]);
                                    tmpMonthSchedule.Day26 = Guid.Parse(idSchedulesArr[25]);
                                    tmpMonthSchedule.Day27 = Guid.Parse(idSchedulesArr[26]);
                                    tmpMonthSchedule.Day28 = Guid.Parse(idSchedulesArr[27]);
                                    tmpMonthSchedule.Day29 = Guid.Parse(idSchedulesArr[28]);
                                    tmpMonthSchedule.Day30 = Guid.Parse(idSchedulesArr[29]);
                                    tmpMonthSchedule.Day31 = Guid.Parse(idSchedulesArr[30]);
                                    _logic.CrudService.Update(tmpMonthSchedule);
                                }

                                // Counted even when the linked MonthSchedule was not found and
                                // nothing was updated.
                                aux++;
                            }
                        }
                        year++;
                    }
                }
            }


            return aux;
        }

        /// <summary>
        /// Reads a fixed-width text file with one employee record per line into a DataTable of 37
        /// string columns, in file order. The column names are the keys that
        /// importDataTableOrganizationalData reads.
        /// </summary>
        public DataTable importFileOrganizationalData(string path)
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("number", typeof(string));
            dt.Columns.Add("name", typeof(string));
            dt.Columns.Add("beginDate", typeof(string));
            dt.Columns.Add("endDate", typeof(string));
            dt.Columns.Add("company", typeof(string));
            dt.Columns.Add("companyName", typeof(string));
            dt.Columns.Add("companyNif", typeof(string));
            dt.Columns.Add("area", typeof(string));
            dt.Columns.Add("subArea", typeof(string));
            dt.Columns.Add("group", typeof(string));
            dt.Columns.Add("subgroup", typeof(string));
            dt.Columns.Add("departmentId", typeof(string));
            dt.Columns.Add("departmentName", typeof(string));
            dt.Columns.Add("areaDepartmentId", typeof(string));
            dt.Columns.Add("areaDepartmentName", typeof(string));
            dt.Columns.Add("groupFuncId", typeof(string));
            dt.Columns.Add("groupFuncName", typeof(string));
            dt.Columns.Add("funcId", typeof(string));
            dt.Columns.Add("funcName", typeof(string));
            dt.Columns.Add("categoryId", typeof(string));
            dt.Columns.Add("category", typeof(string));
            dt.Columns.Add("costCenter", typeof(string));
            dt.Columns.Add("costCenterName", typeof(string));
            dt.Columns.Add("contractId", typeof(string));
            dt.Columns.Add("contract", typeof(string));
            dt.Columns.Add("numSup1", typeof(string));
            dt.Columns.Add("nameSup1", typeof(string));
            dt.Columns.Add("numSup2", typeof(string));
            dt.Columns.Add("nameSup2", typeof(string));
            dt.Columns.Add("numSup3", typeof(string));
            dt.Columns.Add("nameSup3", typeof(string));
            dt.Columns.Add("ssc", typeof(string));
            dt.Columns.Add("S", typeof(string));
            dt.Columns.Add("entryDate", typeof(string));
            dt.Columns.Add("exitDate", typeof(string));
            dt.Columns.Add("login", typeof(string));
            dt.Columns.Add("email", typeof(string));

            if (dt != null)
            {
                dt.Rows.Clear();
            }

            // Lines are decoded as ISO-8859-1 (Latin-1), so each byte maps to exactly one
            // character and the character offsets below line up with the byte layout of the file.
            using (StreamReader sr = new StreamReader(path, Encoding.GetEncoding("iso-8859-1")))
            {
                string aux;
                while ((aux = sr.ReadLine()) != null)
                {
                    // Empty lines are skipped and add no row; a line of only spaces is still kept
                    // and gives a row of empty strings.
                    if (aux.Length > 0)
                    {

                        // Every Substring below ends at or before position 1152 (the last field
                        // starts at 896 with length 256). Padding short lines with spaces means no
                        // field reads past the end; missing trailing fields simply become empty
                        // strings after Trim.
                        aux = aux.PadRight(1152);
                        // Fields are consecutive and do not overlap, each starting where the
                        // previous one ends. For example, number is characters 0–7, name 8–87 and
                        // beginDate 88–95.
                        string slice_1 = aux.Substring(0, 8);
                        string slice_2 = aux.Substring(8, 80);
                        string slice_3 = aux.Substring(88, 8);
                        string slice_4 = aux.Substring(96, 8);
                        string slice_5 = aux.Substring(104, 4);
                        string slice_6 = aux.Substring(108, 25);
                        string slice_7 = aux.Substring(133, 20);
                        string slice_8 = aux.Substring(153, 4);
                        string slice_9 = aux.Substring(157, 4);
                        string slice_10 = aux.Substring(161, 1);
                        string slice_11 = aux.Substring(162, 2);
                        string slice_12 = aux.Substring(164, 10);
                        string slice_13 = aux.Substring(174, 40);
                        string slice_14 = aux.Substring(214, 8);
                        string slice_15 = aux.Substring(222, 40);
                        string slice_16 = aux.Substring(262, 5);
                        string slice_17 = aux.Substring(267, 65);
                        string slice_18 = aux.Substring(332, 8);
                        string slice_19 = aux.Substring(340, 40);
                        string slice_20 = aux.Substring(380, 6);
                        string slice_21 = aux.Substring(386, 64);
                        string slice_22 = aux.Substring(450, 10);
                        string slice_23 = aux.Substring(460, 30);
                        string slice_24 = aux.Substring(490, 2);
                        string slice_25 = aux.Substring(492, 20);
                        string slice_26 = aux.Substring(512, 8);
                        string slice_27 = aux.Substring(520, 80);
                        string slice_28 = aux.Substring(600, 8);
                        string slice_29 = aux.Substring(608, 80);
                        string slice_30 = aux.Substring(688, 8);
                        string slice_31 = aux.Substring(696, 80);
                        string slice_32 = aux.Substring(776, 3);
                        string slice_33 = aux.Substring(779, 1);
                        string slice_34 = aux.Substring(780, 8);
                        string slice_35 = aux.Substring(788, 8);
                        string slice_36 = aux.Substring(796, 100);
                        string slice_37 = aux.Substring(896, 256);

                        // Adds an empty row and fills its columns through the last-row index; each
                        // value is trimmed, so padding spaces never reach the data.
                        dt.Rows.Add();
                        dt.Rows[dt.Rows.Count - 1]["number"] = slice_1.Trim();
                        dt.Rows[dt.Rows.Count - 1]["name"] = slice_2.Trim();
                        dt.Rows[dt.Rows.Count - 1]["beginDate"] = slice_3.Trim();
                        dt.Rows[dt.Rows.Count - 1]["endDate"] = slice_4.Trim();
                        dt.Rows[dt.Rows.Count - 1]["company"] = slice_5.Trim();
                        dt.Rows[dt.Rows.Count - 1]["companyName"] = slice_6.Trim();
                        dt.Rows[dt.Rows.Count - 1]["companyNif"] = slice_7.Trim();
                        dt.Rows[dt.Rows.Count - 1]["area"] = slice_8.Trim();
                        dt.Rows[dt.Rows.Count - 1]["subArea"] = slice_9.Trim();
                        dt.Rows[dt.Rows.Count - 1]["group"] = slice_10.Trim();
                        dt.Rows[dt.Rows.Count - 1]["subgroup"] = slice_11.Trim();
                        dt.Rows[dt.Rows.Count - 1]["departmentId"] = slice_12.Trim();
                        dt.Rows[dt.Rows.Count - 1]["departmentName"] = slice_13.Trim();
                        dt.Rows[dt.Rows.Count - 1]["areaDepartmentId"] = slice_14.Trim();
                        dt.Rows[dt.Rows.Count - 1]["areaDepartmentName"] = slice_15.Trim();
                        dt.Rows[dt.Rows.Count - 1]["groupFuncId"] = slice_16.Trim();
                        dt.Rows[dt.Rows.Count - 1]["groupFuncName"] = slice_17.Trim();
                        dt.Rows[dt.Rows.Count - 1]["funcId"] = slice_18.Trim();
                        dt.Rows[dt.Rows.Count - 1]["funcName"] = slice_19.Trim();
                        dt.Rows[dt.Rows.Count - 1]["categoryId"] = slice_20.Trim();
                        dt.Rows[dt.Rows.Count - 1]["category"] = slice_21.Trim();
                        dt.Rows[dt.Rows.Count - 1]["costCenter"] = slice_22.Trim();
                        dt.Rows[dt.Rows.Count - 1]["costCenterName"] = slice_23.Trim();
                        dt.Rows[dt.Rows.Count - 1]["contractId"] = slice_24.Trim();
                        dt.Rows[dt.Rows.Count - 1]["contract"] = slice_25.Trim();
                        dt.Rows[dt.Rows.Count - 1]["numSup1"] = slice_26.Trim();
                        dt.Rows[dt.Rows.Count - 1]["nameSup1"] = slice_27.Trim();
                        dt.Rows[dt.Rows.Count - 1]["numSup2"] = slice_28.Trim();
                        dt.Rows[dt.Rows.Count - 1]["nameSup2"] = slice_29.Trim();
                        dt.Rows[dt.Rows.Count - 1]["numSup3"] = slice_30.Trim();
                        dt.Rows[dt.Rows.Count - 1]["nameSup3"] = slice_31.Trim();
                        dt.Rows[dt.Rows.Count - 1]["ssc"] = slice_32.Trim();
                        dt.Rows[dt.Rows.Count - 1]["S"] = slice_33.Trim();
                        dt.Rows[dt.Rows.Count - 1]["entryDate"] = slice_34.Trim();
                        dt.Rows[dt.Rows.Count - 1]["exitDate"] = slice_35.Trim();
                        dt.Rows[dt.Rows.Count - 1]["login"] = slice_36.Trim();
                        dt.Rows[dt.Rows.Count - 1]["email"] = slice_37.Trim();
                    }
                }
            }

            return dt;
        }

        /// <summary>
        /// Applies each organizational row to the employee whose RhEmployeeNumber matches: it sets
        /// the department, adds a career function and rebuilds up to three superior links. Rows for
        /// one employee are expected next to each other, because only the current row and the next
        /// are compared.
        /// </summary>
        public int importDataTableOrganizationalData(DataTable dtResult)
        {

            int aux = 0;
            for (int i = 0; i < dtResult.Rows.Count; i++)
            {

                string number = dtResult.Rows[i]["number"].ToString();
                // Apostrophes are removed from every field except number before the fields are
                // used as lookup values.
                string beginDate = dtResult.Rows[i]["beginDate"].ToString().Replace("'","");
                string endDate = dtResult.Rows[i]["endDate"].ToString().Replace("'", "");
                string company = dtResult.Rows[i]["company"].ToString().Replace("'", "");
                string companyName = dtResult.Rows[i]["companyName"].ToString().Replace("'", "");
                string departmentId = dtResult.Rows[i]["departmentId"].ToString().Replace("'", "");
                string areaDepartmentId = dtResult.Rows[i]["areaDepartmentId"].ToString().Replace("'", "");
                string category = dtResult.Rows[i]["category"].ToString().Replace("'", "");
                string numSup1 = dtResult.Rows[i]["numSup1"].ToString().Replace("'", "");
                string numSup2 = dtResult.Rows[i]["numSup2"].ToString().Replace("'", "");
                string numSup3 = dtResult.Rows[i]["numSup3"].ToString().Replace("'", "");

                // A row whose endDate is not 99991231 is applied only when it is the last row of
                // its run of equal numbers. For example, rows for one number with end dates
                // 20200131 and 20221231, followed by a different number, apply only the 20221231
                // row, while the 20200131 row is skipped.
                bool lastOne = false;
                if (endDate != "99991231")
                {
                    if(dtResult.Rows.Count > i + 1)
                    {
                        if (dtResult.Rows[i + 1]["number"].ToString() != number)
                        {
                            lastOne = true;
                        }
                    }else{
                        lastOne = true;
                    }
                }


                // The non-short-circuit | evaluates both operands; since both are plain bools the
                // result is the same as ||. Every 99991231 row is applied, even if later rows for
                // the same number follow.
                if (endDate == "99991231" | lastOne)
                {

                    // Rows whose number matches no employee are skipped silently.
                    EmployeeDto tmpEmployee = _logic.CrudService.GetByColumn<EmployeeDto>(number, "RhEmployeeNumber").FirstOrDefault();

                    if (tmpEmployee != null)
                    {

                        var employeeId = tmpEmployee.IdEmployees.ToString();

                        ///DEPARTAMENTOS

                        string aux1 = AppIdentifiers.idDepartment.ToString();
                        // The company-level department is matched by Code first and by Name
                        // second; if neither matches, aux1 keeps the AppIdentifiers.idDepartment
                        // default.
                        DepartmentDto allDepC = _logic.CrudService.GetByColumn<DepartmentDto>(company, "Code", CrudOrderBy.Ascending("Name")).FirstOrDefault();
                        if (allDepC != null)
                        {
                            aux1 = allDepC.IdDepartment.ToString();
                        }
                        else
                        {
                            DepartmentDto allDepN = _logic.CrudService.GetByColumn<DepartmentDto>(companyName, "Name", CrudOrderBy.Ascending("Name")).FirstOrDefault();
                            if (allDepN != null)
                            {
                                aux1 = allDepN.IdDepartment.ToString();
                            }
                        }

                        string aux2;
                        // The department level falls back to the company result when its code is
                        // empty or unknown.
                        if (departmentId != "")
                        {
                            DepartmentDto tmp = _logic.CrudService.GetByColumn<DepartmentDto>(departmentId, "Code", CrudOrderBy.Ascending("Name")).FirstOrDefault();
                            if (tmp != null)
                            {
                                aux2 = tmp.IdDepartment.ToString();
                            }
                            else
                            {
                                aux2 = aux1;
                            }
                        }
                        else
                        {
                            aux2 = aux1;
                        }

                        string aux3;
                        // The area level is used when found, and "00000000" counts as no area. The
                        // result is the most specific department found: area, then department,
                        // then company, then the default.
                        if (areaDepartmentId != "00000000")
                        {
                            DepartmentDto tmp = _logic.CrudService.GetByColumn<DepartmentDto>(areaDepartmentId, "Code", CrudOrderBy.Ascending("Name")).FirstOrDefault();
                            if (tmp != null)
                            {
                                aux3 = tmp.IdDepartment.ToString();
                            }
                            else
                            {
                                aux3 = aux2;
                            }
                        }
                        else
                        {
                            aux3 = aux2;
                        }

                        // The employee is reloaded by id and only IdDepartment is changed before
                        // the update.
                        EmployeeDto tmpEmployee2 = _logic.CrudService.Get<EmployeeDto>(Guid.Parse(employeeId));
                        if(tmpEmployee2 != null)
                        {
                            tmpEmployee2.IdDepartment = Guid.Parse(aux3);
                            _logic.CrudService.Update(tmpEmployee2);
                        }



                        //CAREER FUNCTIONS

                        CareerFunctionDto careerFunction = _logic.CrudService.GetByColumn<CareerFunctionDto>(category, "Name").FirstOrDefault();
                        // Career functions are matched by Name against the category text, and a
                        // new one is created when none matches, so every distinct category becomes
                        // a career function.
                        string auxIdcareerFunction;
                        if (careerFunction != null)
                        {
                            auxIdcareerFunction = careerFunction.IdCareerFunction.ToString();
                        }
                        else
                        {
                            careerFunction = new CareerFunctionDto
                            {
                                Name = category
                            };
                            _logic.CrudService.Add(careerFunction);
                            // The new function's id is read from the object after Add.
                            auxIdcareerFunction = careerFunction.IdCareerFunction.ToString();
                        }



                        // These defaults are kept when parsing fails below: the start becomes the
                        // time of the import, and the end ten years later.
                        DateTime auxdBeginDate = DateTime.Now;
                        DateTime auxdEndDate = DateTime.Now.AddYears(10);

                        try
                        {
                            // Dates must be exactly yyyyMMdd; any other text throws and is
                            // ignored, so the default stays.
                            auxdBeginDate = DateTime.ParseExact(beginDate, "yyyyMMdd", CultureInfo.InvariantCulture);
                        }
                        catch
                        {

                        }

                        try
                        {
                            if (endDate == "99991231")
                            {
                                // 99991231 stands for an open-ended assignment and is stored as 31
                                // December 2100.
                                auxdEndDate = new DateTime(2100, 12, 31);
                            }
                            else
                            {
                                auxdEndDate = DateTime.ParseExact(endDate, "yyyyMMdd", CultureInfo.InvariantCulture);
                            }
                        }
                        catch
                        {

                        }

                        if (auxIdcareerFunction != "" && auxIdcareerFunction != "-1")
                        {
                            // A career function is added only if the employee has never held this
                            // function, whatever the dates. Re-importing the same category
                            // therefore adds nothing, even when its dates have changed.
                            bool aux999 = true;
                            List<EmployeeCareerFunctionDto> employeeCareerFunctions = _logic.CrudService.GetByColumn<EmployeeCareerFunctionDto>(Guid.Parse(employeeId), "IdEmployee", CrudOrderBy.Ascending("StartDate")).ToList();
                            if (employeeCareerFunctions != null)
                            {
                                if(employeeCareerFunctions.Count > 0)
                                {
                                    foreach(var elem in employeeCareerFunctions)
                                    {
                                        if(elem.IdCareerFunction.ToString() == auxIdcareerFunction)
                                        {
                                            aux999 = false;
                                            break;
                                        }
                                    }
                                }
                            }
                            if (aux999)
                            {
                                // EndDate is the end date plus one day minus one second, i.e.
                                // 23:59:59 on the end day; for 20231231 that gives 2023-12-31
                                // 23:59:59.
                                _logic.CrudService.Add(new EmployeeCareerFunctionDto
                                {
                                    IdEmployee = Guid.Parse(employeeId),
                                    IdCareerFunction = Guid.Parse(auxIdcareerFunction),
                                    StartDate = auxdBeginDate.Date,
                                    EndDate = auxdEndDate.Date.AddDays(1).AddSeconds(-1)
                                });
                            }
                        }

                        ///Superior
                        _logic.CrudService.DeleteByColumn<EmployeeSuperiorDto>(Guid.Parse(employeeId), "IdEmployees");
                        // All of the employee's superior links were deleted just above, so the
                        // three levels here replace them fully. A level is skipped when its number
                        // is empty, all zeros or matches no employee.
                        if (numSup1 != "" && numSup1 != "00000000")
                        {
                            EmployeeDto tmpEmployee2n = _logic.CrudService.GetByColumn<EmployeeDto>(numSup1, "RhEmployeeNumber").FirstOrDefault();
                            if (tmpEmployee2n != null)
                            {
                                var auxIdesuperiorn = tmpEmployee2n.IdEmployees.ToString();

                                // Level 1 comes from numSup1; every link is stored with the same
                                // TypeOfLevel text.
                                _logic.CrudService.Add(new EmployeeSuperiorDto
                                {
                                    IdEmployees = Guid.Parse(employeeId),
                                    IdEmployeesSuperior = Guid.Parse(auxIdesuperiorn),
                                    Level = 1,
                                    TypeOfLevel = "0,1,2"
                                });
                            }
                        }

                        // Level 2 comes from numSup2 and follows the same rules as level 1.
                        if (numSup2 != "" && numSup2 != "00000000")
                        {
                            EmployeeDto tmpEmployee2n = _logic.CrudService.GetByColumn<EmployeeDto>(numSup2, "RhEmployeeNumber").FirstOrDefault();
                            if (tmpEmployee2n != null)
                            {
                                var auxIdesuperiorn = tmpEmployee2n.IdEmployees.ToString();
                                _logic.CrudService.Add(new EmployeeSuperiorDto
                                {
                                    IdEmployees = Guid.Parse(employeeId),
                                    IdEmployeesSuperior = Guid.Parse(auxIdesuperiorn),
                                    Level = 2,
                                    TypeOfLevel = "0,1,2"
                                });
                            }
                        }

                        // Level 3 comes from numSup3 and follows the same rules.
                        if (numSup3 != "" && numSup3 != "00000000")
                        {
                            EmployeeDto tmpEmployee2n = _logic.CrudService.GetByColumn<EmployeeDto>(numSup3, "RhEmployeeNumber").FirstOrDefault();
                            if (tmpEmployee2n != null)
                            {
                                var auxIdesuperiorn = tmpEmployee2n.IdEmployees.ToString();
                                _logic.CrudService.Add(new EmployeeSuperiorDto
                                {
                                    IdEmployees = Guid.Parse(employeeId),
                                    IdEmployeesSuperior = Guid.Parse(auxIdesuperiorn),
                                    Level = 3,
                                    TypeOfLevel = "0,1,2"
                                });
                            }

                        }

                    }
                }

                // Incremented for every row, including rows skipped by the end-date test or with
                // no matching employee.
                aux++;
            }

            // Always equals dtResult.Rows.Count, because the counter is incremented once per row.
            return aux;
        }



    }
}
