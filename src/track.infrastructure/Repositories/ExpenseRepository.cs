/*
 * Satisfies IExpenseRepository with two period queries, expenses with approvals and material
 * requests by employees, that each throw NotSupportedException on any call, whatever the
 * employees, dates or option passed, so no rows are read here.
 */
using System;
using System.Collections.Generic;
using track.application.Dtos.Aggregates;
using track.application.Interfaces;
using track.domain.Entities;

namespace track.infrastructure.Repositories
{
    /// <summary>
    /// Expense and material request queries; no code calls them yet.
    /// </summary>
    public class ExpenseRepository : IExpenseRepository
    {
        private readonly ILogicContext _logic;

        /// <summary>
        /// The logic context is stored without a null check.
        /// </summary>
        public ExpenseRepository(ILogicContext logic)
        {
            _logic = logic;
        }

        public List<ExpenseWithApprovalsDto> GetExpenseListDto(List<Guid> idEmployeesList, DateTime startDate, DateTime endDate, int option)
            => throw new NotSupportedException("GetExpenseListDto is not used by the program");

        public List<MaterialRequestDto> GetMaterialRequestListDtoByEmployees(List<Guid> idEmployeesList, DateTime startDate, DateTime endDate, int option)
            => throw new NotSupportedException("GetMaterialRequestListDtoByEmployees is not used by the program");
    }
}
