/*
 * Holds one timed operation of a schedule: its time, an integer type code, the owning schedule's
 * id, an alarm flag and an employee list. Each property just reads or replaces its backing field,
 * with no checks.
 */
namespace track.application.Logic {

    using System;
    using System.Collections;

    /// <summary>
    /// Classe que cont├â ┬⌐m as opera├â ┬º├â ┬╡es de uma programa├â ┬º├â ┬úo
    /// </summary>
    public class CoreOperations {

        #region Atributos

        private DateTime operationTime;
        private int operationType;
        private int idCoreSchedule;
        private bool alarm;
        private ArrayList employees;

        #endregion

        #region Construtor

        /// <summary>
        /// Alarm starts false and Employees starts as an empty list, so a new instance can be added
        /// to without a null check.
        /// </summary>
        public CoreOperations(DateTime oTime, int oType, int idCoreSchedule) {
            this.operationTime = oTime;
            this.operationType = oType;
            this.idCoreSchedule = idCoreSchedule;
            this.alarm = false;
            this.employees = new ArrayList();
        }

        #endregion

        #region Propriedades

        public DateTime OperationTime {
            get { return this.operationTime; }
            set { this.operationTime = value; }
        }

        public int OperationType {
            get { return this.operationType; }
            set { this.operationType = value; }
        }

        public int IdCoreSchedule {
            get { return this.idCoreSchedule; }
            set { this.idCoreSchedule = value; }
        }

        public bool Alarm {
            get { return this.alarm; }
            set { this.alarm = value; }
        }

        /// <summary>
        /// The getter hands out the live list, not a copy, so items added through it change this
        /// object; the setter accepts any list, even null.
        /// </summary>
        public ArrayList Employees {
            get { return this.employees; }
            set { this.employees = value; }
        }

        #endregion
    }
}
