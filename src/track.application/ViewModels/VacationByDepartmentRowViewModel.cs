/*
 * A row type for vacations by department that declares no properties.
 */
using System;
using System.Collections.Generic;

namespace track.application.ViewModels
{
    public class VacationByDepartmentRowViewModel
    {
    }
}
