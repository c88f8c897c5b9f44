/*
 * Declares visitor queries: unreturned cards looked up by card number, and stepping between
 * visitors by their int number. The next and previous ids are Guid?, so callers must handle a null
 * result.
 */
using System;
using System.Collections.Generic;
using track.application.Dtos.Pages;

namespace track.application.Interfaces
{
    public interface IVisitorRepository
    {
        #region Visitor

        List<ReturnCardDto> GetVisitorUnreturnedCard(string cardNumber);

        Guid? GetNextVisitorId(int currentNumber);
        Guid? GetPreviousVisitorId(int currentNumber);
        int GetMaxVisitorNumber();
        #endregion
    }
}
