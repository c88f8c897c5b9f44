/*
 * Gets an employee's RFID cards in two steps through the CRUD service. The EmployeeRfidCard link
 * rows give the card ids, and a single In query then fetches those cards. The cards are put back
 * into the order of the links, so the order in which the store returns the second query does not
 * matter. Link rows that point to a card that no longer exists are dropped silently.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using track.application.Interfaces;
using track.application.Models;
using track.domain.Entities;

namespace track.infrastructure.Repositories
{
    /// <summary>
    /// Biometric data and cards of employees.
    /// </summary>
    public class BiometricRepository : IBiometricRepository
    {
        private readonly ILogicContext _logic;

        public BiometricRepository(ILogicContext logic)
        {
            _logic = logic;
        }

        /// <summary>
        /// The RFID cards linked to the employee (EmployeeRfidCard rows), in link order.
        /// </summary>
        public List<RfidCardDto> GetRfidCardDtoByEmployee(Guid idEmployee)
        {
            // Distinct keeps the first appearance of each card id, so a card linked twice appears
            // once, at the place of its first link.
            var idCards = _logic.CrudService.GetByFilter<EmployeeRfidCardDto>(CrudFilter.Equal("IdEmployees", idEmployee))
                .Select(x => x.IdRfidCards).Distinct().ToList();
            // No links means no cards; returning here skips the second query, which would
            // otherwise get an empty id list.
            if (idCards.Count == 0)
                return new List<RfidCardDto>();

            var cards = _logic.CrudService.GetByFilter<RfidCardDto>(CrudFilter.In("IdRfidCards", idCards));
            // Each id is found by a linear scan of the fetched cards, so the cost grows with links
            // times cards. Ids without a card give null and are filtered out; e.g. links to cards
            // 1, 2, 3 where card 2 is missing return cards 1 and 3, in that order.
            return idCards.Select(id => cards.FirstOrDefault(c => c.IdRfidCards == id)).Where(c => c != null).ToList();
        }

        public bool AddFaceDtoByEmployee(FaceDto dto, Guid idEmployee)
            => throw new NotSupportedException("AddFaceDtoByEmployee is not used by the program");

        public List<FaceDto> GetFaceDtoByEmployee(Guid idEmployee)
            => throw new NotSupportedException("GetFaceDtoByEmployee is not used by the program");

        public bool AddFaceVisibleLightDtoByEmployee(FaceVisibleLightDto dto, Guid idEmployee)
            => throw new NotSupportedException("AddFaceVisibleLightDtoByEmployee is not used by the program");

        public List<FaceVisibleLightDto> GetFaceVisibleLightDtoByEmployee(Guid idEmployee)
            => throw new NotSupportedException("GetFaceVisibleLightDtoByEmployee is not used by the program");

        public bool AddFingerPrintDtoByEmployee(FingerPrintDto dto, Guid idEmployee)
            => throw new NotSupportedException("AddFingerPrintDtoByEmployee is not used by the program");

        public List<FingerPrintDto> GetFingerPrintDtoByEmployee(Guid idEmployee)
            => throw new NotSupportedException("GetFingerPrintDtoByEmployee is not used by the program");

        public bool AddBioPhotoDtoByEmployee(BioPhotoDto dto, Guid idEmployee)
            => throw new NotSupportedException("AddBioPhotoDtoByEmployee is not used by the program");

        public List<BioPhotoDto> GetBioPhotoDtoByEmployee(Guid idEmployee)
            => throw new NotSupportedException("GetBioPhotoDtoByEmployee is not used by the program");

        public bool AddRfidCardDtoByEmployee(RfidCardDto dto, Guid idEmployee)
            => throw new NotSupportedException("AddRfidCardDtoByEmployee is not used by the program");

        public List<RfidCardDto> GetRfidCardListDto(List<Guid> idEmployeesList)
            => throw new NotSupportedException("GetRfidCardListDto is not used by the program");

        public List<EmployeeRfidCardDto> GetEmployeeRfidCardDtoByCard(string cardNumber)
            => throw new NotSupportedException("GetEmployeeRfidCardDtoByCard is not used by the program");

        public List<EmployeeQRCodeDto> GetEmployeeQRCodeListDto(List<Guid> idEmployeesList, bool randomGeneration)
            => throw new NotSupportedException("GetEmployeeQRCodeListDto is not used by the program");
    }
}
