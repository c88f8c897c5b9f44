/*
 * Carries one schedule for a date: an integer id, a string schedule key, the employees, schedule
 * and break rows as DataTables, operations, and DTO forms of the schedule and breaks. All members
 * are plain properties with no logic of their own.
 */
namespace track.application.Logic {

    using System;
    using System.Data;
    using System.Collections;
    using System.Collections.Generic;

    using track.domain.Entities;

    public class CoreSchedules {

        #region Atributos

        private int id;
        private DateTime date;
        private string idSchedule;
        private ArrayList employees;
        private DataTable schedule;
        private DataTable breaks;
        private ArrayList operations;

        #endregion

        #region Construtor

        /// <summary>
        /// Leaves id at 0, date at DateTime.MinValue and every reference member null.
        /// </summary>
        public CoreSchedules() {

        }

        /// <summary>
        /// Stores the caller's employee list by reference, so later changes to that list show here,
        /// and starts Schedule and Breaks as empty tables with no columns; Operations is not set
        /// here and stays null until assigned.
        /// </summary>
        public CoreSchedules(int id, DateTime date, string idSchedule, ArrayList empl) {
            this.id = id;
            this.date = date;
            this.idSchedule = idSchedule;
            this.employees = empl;
            this.schedule = new DataTable();
            this.breaks = new DataTable();
        }

        #endregion

        #region Propriedades

        public int Id {
            get { return this.id; }
            set { this.id = value; }
        }

        public DateTime Date {
            get { return this.date; }
            set { this.date = value; }
        }

        public string IdSchedule {
            get { return this.idSchedule; }
            set { this.idSchedule = value; }
        }

        public ArrayList Employees {
            get { return this.employees; }
            set { this.employees = value; }
        }

        public DataTable Schedule {
            get { return this.schedule; }
            set { this.schedule = value; }
        }

        public DataTable Breaks {
            get { return this.breaks; }
            set { this.breaks = value; }
        }

        public ArrayList Operations {
            get { return this.operations; }
            set { this.operations = value; }
        }

        public ScheduleDto ScheduleDto { get; set; }
        public List<BreakDto> BreaksDtoList { get; set; }

        #endregion
    }
}
