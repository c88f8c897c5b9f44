/*
 * Satisfies IVisitorRepository with methods that throw NotSupportedException on every call, so a
 * caller gets an exception, never a result. The logic context is stored in the constructor, but no
 * method reads it.
 */
using System;
using System.Collections.Generic;
using track.application.Dtos.Pages;
using track.application.Interfaces;

namespace track.infrastructure.Repositories
{
    /// <summary>
    /// Visitor queries; no code calls them yet.
    /// </summary>
    public class VisitorRepository : IVisitorRepository
    {
        private readonly ILogicContext _logic;

        public VisitorRepository(ILogicContext logic)
        {
            _logic = logic;
        }

        /// <summary>
        /// The arguments are never looked at, so a null or empty card number throws the same
        /// exception as any other.
        /// </summary>
        public List<ReturnCardDto> GetVisitorUnreturnedCard(string cardNumber)
            => throw new NotSupportedException("GetVisitorUnreturnedCard is not used by the program");

        public Guid? GetNextVisitorId(int currentNumber)
            => throw new NotSupportedException("GetNextVisitorId is not used by the program");

        public Guid? GetPreviousVisitorId(int currentNumber)
            => throw new NotSupportedException("GetPreviousVisitorId is not used by the program");

        public int GetMaxVisitorNumber()
            => throw new NotSupportedException("GetMaxVisitorNumber is not used by the program");
    }
}
