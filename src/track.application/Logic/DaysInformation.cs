/*
 * Gathers what is known about a single day: its holidays, the employees on vacation, on absence or
 * in EmployeesFault, its core schedules and the employee list. It holds data only; other code
 * fills these lists and reads them back through plain properties.
 */
namespace track.application.Logic {

    using System;
    using System.Collections;
    using System.Collections.Generic;

    using track.domain.Entities;

    public class DaysInformation {

        #region Atributos

        private DateTime date;
        private ArrayList employeesOnVacations;
        private ArrayList employeesOnAbsences;
        private ArrayList employeesFault;
        private ArrayList coreSchedules;
        private ArrayList employees;

        #endregion

        #region Construtor

        /// <summary>
        /// Leaves every list, HolidaysList included, null, so code using this constructor must
        /// assign them before adding items.
        /// </summary>
        public DaysInformation() {

        }

        /// <summary>
        /// Creates all six collections empty, so items can be added at once; HolidaysList is a
        /// typed List&lt;HolidayDto&gt;, while the rest are untyped ArrayLists whose element types
        /// are not fixed here.
        /// </summary>
        public DaysInformation(DateTime date) {
            this.date = date;
            this.HolidaysList = new List<HolidayDto>();
            this.employeesOnVacations = new ArrayList();
            this.employeesOnAbsences = new ArrayList();
            this.employeesFault = new ArrayList();
            this.coreSchedules = new ArrayList();
            this.employees = new ArrayList();
        }

        #endregion

        #region Propriedades

        public List<HolidayDto> HolidaysList { get; set; }

        public DateTime Date {
            get { return this.date; }
            set { this.date = value; }
        }

        public ArrayList EmployeesOnVacations {
            get { return this.employeesOnVacations; }
            set { this.employeesOnVacations = value; }
        }

        public ArrayList EmployeesOnAbsences {
            get { return this.employeesOnAbsences; }
            set { this.employeesOnAbsences = value; }
        }

        public ArrayList EmployeesFault {
            get { return this.employeesFault; }
            set { this.employeesFault = value; }
        }

        public ArrayList CoreSchedules {
            get { return this.coreSchedules; }
            set { this.coreSchedules = value; }
        }

        public ArrayList Employees {
            get { return this.employees; }
            set { this.employees = value; }
        }

        #endregion
    }
}
