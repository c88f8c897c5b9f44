/*
 * Presents a user and its role as one flat row for lists and binding. Almost every flat property
 * reads and writes through to the wrapped User, while IdRoles goes through Role, so a setter
 * changes the wrapped object directly. Number, Name, PhotoUrl and DepartmentName live only on the
 * view model and are not copied to or from User.
 */
using System;
using track.application.Interfaces;
using track.domain.Entities;

namespace track.application.ViewModels
{
    /// <summary>
    /// ViewModel para listagem de usuários com informações resolvidas de funcionários.
    /// Contém apenas as propriedades necessárias para exibição.
    /// </summary>
    public class UserListViewModel : IHasEmployeeDisplayInfo
    {
        /// <summary>
        /// Neither User nor Role is initialized. Assign both before touching the pass-through
        /// properties, because IdRoles needs Role, the rest need User, and a null object makes the
        /// accessor throw.
        /// </summary>
        public UserDto User { get; set; }

        public RoleDto Role {  get; set; }

        // Propriedades derivadas de UserDto para binding direto
        public Guid IdRoles
        {
            // The value comes from Role rather than User, so setting it changes only the Role
            // object.
            get { return Role.IdRoles; }
            set { Role.IdRoles = value; }
        }

        public Guid IdUsers
        {
            get { return User.IdUsers; }
            set { User.IdUsers = value; }
        }

        public Guid IdEmployee
        {
            // The singular IdEmployee maps onto the DTO's plural IdEmployees field.
            get { return User.IdEmployees; }
            set { User.IdEmployees = value; }
        }

        public string Username
        {
            get { return User.Username; }
            set { User.Username = value; }
        }

        public string UsernameAD
        {
            get { return User.UsernameAD; }
            set { User.UsernameAD = value; }
        }

        public bool Active
        {
            get { return User.Active; }
            set { User.Active = value; }
        }

        public bool AutomaticApproval
        {
            get { return User.AutomaticApproval; }
            set { User.AutomaticApproval = value; }
        }

        public bool ChangePasswordNextLogin
        {
            get { return User.ChangePasswordNextLogin; }
            set { User.ChangePasswordNextLogin = value; }
        }

        public int AdminApproval
        {
            // AdminApproval is an int, not a flag like the neighbouring settings, and its values
            // pass through unchanged.
            get { return User.AdminApproval; }
            set { User.AdminApproval = value; }
        }

        public bool Need2FA
        {
            get { return User.Need2FA; }
            set { User.Need2FA = value; }
        }

        public bool AllReasonsAvailable
        {
            get { return User.AllReasonsAvailable; }
            set { User.AllReasonsAvailable = value; }
        }

        public bool AllSectorsAvailable
        {
            get { return User.AllSectorsAvailable; }
            set { User.AllSectorsAvailable = value; }
        }

        public bool AllowCloseTasks
        {
            get { return User.AllowCloseTasks; }
            set { User.AllowCloseTasks = value; }
        }

        public bool AllScalesAvailable
        {
            get { return User.AllScalesAvailable; }
            set { User.AllScalesAvailable = value; }
        }

        public bool ShowAllTasks
        {
            get { return User.ShowAllTasks; }
            set { User.ShowAllTasks = value; }
        }

        public bool ShowAllSectorOnSectorsAddMovements
        {
            get { return User.ShowAllSectorOnSectorsAddMovements; }
            set { User.ShowAllSectorOnSectorsAddMovements = value; }
        }

        public bool NotAppearOnSectorsAddMovements
        {
            get { return User.NotAppearOnSectorsAddMovements; }
            set { User.NotAppearOnSectorsAddMovements = value; }
        }

        // ViewModel specific properties

        public int Number { get; set; }

        /// <summary>
        /// Display strings default to empty, so a row shows null only if null is assigned.
        /// </summary>
        public string Name { get; set; } = string.Empty;

        public string PhotoUrl { get; set; } = string.Empty;

        public string DepartmentName { get; set; } = string.Empty;
    }
}
