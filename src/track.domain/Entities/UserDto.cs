/*
 * Carries one user account: the login names, the password text, the linked employee and an
 * optional visitor, approval and two-factor settings, and boolean flags such as
 * AllReasonsAvailable and ShowAllTasks. LogicContext.LoadEmployeeDetails uses IdEmployees to fetch
 * the employee details and IdUsers to fetch the role and the user's lists.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace track.domain.Entities
{
    public class UserDto
    {
        /// <summary>
        /// LogicContext reads a user by this id through CrudService.Get&lt;UserDto&gt;.
        /// </summary>
        [Key]
        public Guid IdUsers { get; set; }
        public bool Active { get; set; }
        /// <summary>
        /// AdminApproval is an int and AdminApprovalBool a bool; nothing in this class keeps the
        /// two in step.
        /// </summary>
        public int AdminApproval { get; set; }
        public bool AdminApprovalBool { get; set; }
        public bool AllReasonsAvailable { get; set; }
        public bool AllScalesAvailable { get; set; }
        public bool AllSectorsAvailable { get; set; }
        public bool AllowCloseTasks { get; set; }
        public bool AutomaticApproval { get; set; }
        public bool ChangePasswordNextLogin { get; set; }
        public Guid IdEmployees { get; set; }
        /// <summary>
        /// Nullable, unlike IdEmployees, so a user may have no visitor linked.
        /// </summary>
        public Guid? IdVisitors { get; set; }
        public string Name { get; set; }
        public bool Need2FA { get; set; }
        public bool NotAppearOnSectorsAddMovements { get; set; }
        public string Password { get; set; }
        public bool ShowAllSectorOnSectorsAddMovements { get; set; }
        public bool ShowAllTasks { get; set; }
        public string Username { get; set; }
        public string UsernameAD { get; set; }
    }
}
