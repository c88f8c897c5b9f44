/*
 * Pairs an employee-contract record with a contract record. The default! initializer only silences
 * warnings, so both stay null until assigned.
 */
using track.domain.Entities;

namespace track.application.Dtos.Aggregates
{
    public class EmployeeContractAggregateDto
    {
        public EmployeeContractDto EmployeeContract { get; set; } = default!;
        public ContractDto Contract { get; set; } = default!;
    }
}
