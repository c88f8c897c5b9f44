/*
 * A flat row combining an expense with employee, department, expense type, display and approval
 * text. The name, type and description strings start empty, while the colour, image and photo
 * values start null.
 */
using System;

namespace track.application.Dtos.Aggregates
{
    public class ExpenseWithApprovalsDto
    {
        /// <summary>
        /// This is a public field, not a property, so tools that read only properties skip it.
        /// Default System.Text.Json serialization is one example.
        /// </summary>
        public bool isSelected = false;
        public Guid IdExpenses { get; set; }

        public Guid IdEmployees { get; set; }

        public Guid IdExpenseTypes { get; set; }

        public int EmployeeNumber { get; set; }

        public decimal RequestedValue { get; set; }

        public decimal ApprovedValue { get; set; }

        /// <summary>
        /// Both are plain ints with no range enforced here; any meaning of their values is defined
        /// outside this class.
        /// </summary>
        public int ApprovalLevel { get; set; }

        public int Status { get; set; }

        public bool Paid { get; set; }

        /// <summary>
        /// Nullable, so a row can have no expected payment date while RequestDate always holds a
        /// value, at least DateTime.MinValue.
        /// </summary>
        public DateTime? ExpectedPaymentDate { get; set; }

        public DateTime RequestDate { get; set; }

        /// <summary>
        /// Name of the employee.
        /// </summary>
        public string EmployeeName { get; set; } = string.Empty;

        /// <summary>
        /// Department name of the employee.
        /// </summary>
        public string DepartmentName { get; set; } = string.Empty;

        /// <summary>
        /// These three have no initializer and are null until set, unlike the empty-string text
        /// properties.
        /// </summary>
        public string BgColour { get; set; }

        public string ImgSrc { get; set; }

        public Uri PhotoUri { get; set; }

        /// <summary>
        /// Name of the type expense.
        /// </summary>
        public string ExpenseType { get; set; } = string.Empty;

        /// <summary>
        /// Description of expense.
        /// </summary>
        public string Description { get; set; } = string.Empty;

        /// <summary>
        /// Approvals is held as a single string, starting empty, rather than as a collection.
        /// </summary>
        public string Approvals { get; set; } = string.Empty;
    }
}
