/*
 * Builds flat, parent-linked node lists from the logic context's cached data: one pair for
 * departments with employees, one for cost centers with tasks. In each pair, defaultTree holds
 * only the grouping nodes and tree holds the same grouping nodes plus leaf nodes beneath them.
 * Both start with a root whose id comes from AppIdentifiers and whose name is the company name or
 * a localized fallback. Once all nodes are in, ApplyParentMetadata flags each node that another
 * node names as its father.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using track.application.Dtos.Helpers;
using track.application.Interfaces;
using track.domain;
using track.domain.Entities;
using track.domain.Enums;

namespace track.application.Helpers
{
    public static class TreeBuilder
    {

        /// <summary>
        /// Each list gets its own TreeDto objects even where content is equal, so HasChildren can
        /// differ: a department holding only employees has children in tree but not in defaultTree.
        /// </summary>
        public static (List<TreeDto> defaultTree, List<TreeDto> tree) GetDepartmentsEmployeesTree(ILogicContext logicContext)
        {
            List<TreeDto> defaultTree = new List<TreeDto>();

            List<TreeDto> tree = new List<TreeDto>();


            // FatherId null marks the root; the name falls back to the localized resource when
            // CompanyName is null or empty.
            defaultTree.Add(new TreeDto()
            {
                Id = AppIdentifiers.idDepartment,
                FatherId = null,
                Number = "",
                Name = string.IsNullOrEmpty(logicContext.Parameters.ParametersDto.CompanyName) ? track.resources.Resources.Localization.Resx.AllM : logicContext.Parameters.ParametersDto.CompanyName,
                Type = TreeChildType.Department,
            });


            tree.Add(new TreeDto()
            {
                Id = AppIdentifiers.idDepartment,
                FatherId = null,
                Number = "",
                Name = string.IsNullOrEmpty(logicContext.Parameters.ParametersDto.CompanyName) ? track.resources.Resources.Localization.Resx.AllM : logicContext.Parameters.ParametersDto.CompanyName,
                Type = TreeChildType.Department,
            });


            // Known department ids, used below to check in constant time whether a father or an
            // employee's department is in the list.
            var departmentIds = new HashSet<Guid>(logicContext.EmployeeDetails.DepartmentList.Select(d => d.IdDepartment));

            foreach (var department in logicContext.EmployeeDetails.DepartmentList)
            {
                // A list entry with the root's id is skipped so the root appears only once.
                if (department.IdDepartment != AppIdentifiers.idDepartment)
                {
                    Guid? fatherId = department.IdFather;

                    // A department with no father, or with a father absent from the list, is
                    // attached to the root. Example: IdFather names a department not in
                    // DepartmentList, so FatherId becomes AppIdentifiers.idDepartment and no node
                    // is left dangling.
                    if (!fatherId.HasValue || !departmentIds.Contains(fatherId.Value))
                    {
                        fatherId = AppIdentifiers.idDepartment;
                    }
                    defaultTree.Add(new TreeDto()
                    {
                        Id = department.IdDepartment,
                        FatherId = fatherId,
                        Number = department.Code,
                        Name = department.Name,
                        Type = TreeChildType.Department,
                    });
                    tree.Add(new TreeDto()
                    {
                        Id = department.IdDepartment,
                        FatherId = fatherId,
                        Number = department.Code,
                        Name = department.Name,
                        Type = TreeChildType.Department,
                    });
                }
            }


            // Only enabled employees become leaves, and only in tree. An employee whose department
            // is not in the list hangs under the root, yet FatherName still comes from the
            // employee's own Department record.
            foreach (var employee in logicContext.EmployeeDetails.EmployeeEnabledList)
            {
                Guid idDepartment = employee.Employee.IdDepartment;
                if (!departmentIds.Contains(idDepartment))
                {
                    idDepartment = AppIdentifiers.idDepartment;
                }

                tree.Add(new TreeDto()
                {
                    Id = employee.Employee.IdEmployees,
                    FatherId = idDepartment,
                    Number = employee.Employee.Number.ToString(),
                    Name = employee.Employee.Name,
                    Type = TreeChildType.Employee,
                    RhNumber = employee.Employee.RhEmployeeNumber,
                    FatherName = employee.Department.Name
                });
            }


            // Must run after every node is added, because a node's HasChildren depends on the
            // FatherId of nodes added after it.
            ApplyParentMetadata(defaultTree);
            ApplyParentMetadata(tree);

            return (defaultTree, tree);


        }



        /// <summary>
        /// Same shape as the department tree, but parents are not checked: FatherId takes IdParent
        /// as it is, so a parent missing from the list is not redirected to the root.
        /// </summary>
        public static (List<TreeDto> defaultTree, List<TreeDto> tree) GetCostCenterTask(ILogicContext logicContext)
        {
            List<TreeDto> defaultTree = new List<TreeDto>();

            List<TreeDto> tree = new List<TreeDto>();


            defaultTree.Add(new TreeDto()
            {
                Id = AppIdentifiers.idCostCenter,
                FatherId = null,
                Number = "",
                Name = string.IsNullOrEmpty(logicContext.Parameters.ParametersDto.CompanyName) ? track.resources.Resources.Localization.Resx.AllM : logicContext.Parameters.ParametersDto.CompanyName,
                Type = TreeChildType.CostCenter,
            });


            tree.Add(new TreeDto()
            {
                Id = AppIdentifiers.idCostCenter,
                FatherId = null,
                Number = "",
                Name = string.IsNullOrEmpty(logicContext.Parameters.ParametersDto.CompanyName) ? track.resources.Resources.Localization.Resx.AllM : logicContext.Parameters.ParametersDto.CompanyName,
                Type = TreeChildType.CostCenter,
            });



            foreach (var costCenter in logicContext.EmployeeDetails.CostCenterList)
            {
                if (costCenter.IdCostCenter != AppIdentifiers.idCostCenter)
                {

                    defaultTree.Add(new TreeDto()
                    {
                        Id = costCenter.IdCostCenter,
                        FatherId = costCenter.IdParent,
                        Number = costCenter.Code,
                        Name = costCenter.Name,
                        Type = TreeChildType.CostCenter,
                    });
                    tree.Add(new TreeDto()
                    {
                        Id = costCenter.IdCostCenter,
                        FatherId = costCenter.IdParent,
                        Number = costCenter.Code,
                        Name = costCenter.Name,
                        Type = TreeChildType.CostCenter,
                    });
                }
            }


            // Enabled tasks become leaves in tree only, under their IdCostCenter as given, without
            // checking that the cost center is present.
            foreach (var taskManagement in logicContext.EmployeeDetails.TaskManagementEnabledList)
            {

                tree.Add(new TreeDto()
                {
                    Id = taskManagement.IdTaskManagement,
                    FatherId = taskManagement.IdCostCenter,
                    Number = taskManagement.Code,
                    Name = taskManagement.Name,
                    Type = TreeChildType.TaskManagement,
                });
            }


            ApplyParentMetadata(defaultTree);
            ApplyParentMetadata(tree);

            return (defaultTree, tree);
        }

        /// <summary>
        /// Collects every FatherId into a set, then marks each item whose Id is in it. Example:
        /// root A, B under A, C under B gives the set {A, B}, so A and B get HasChildren true and C
        /// false. Any earlier flag value is overwritten.
        /// </summary>
        private static void ApplyParentMetadata(List<TreeDto> treeItems)
        {
            var idsWithChildren = new HashSet<Guid>(treeItems
                .Where(treeItem => treeItem.FatherId.HasValue)
                .Select(treeItem => treeItem.FatherId.Value));

            foreach (TreeDto treeItem in treeItems)
            {
                treeItem.HasChildren = idsWithChildren.Contains(treeItem.Id);
            }
        }
    }
}
