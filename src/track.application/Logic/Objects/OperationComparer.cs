/*
 * Orders CoreOperations objects by OperationTime for non-generic sorts, ascending when the
 * direction is Asc and descending for any other direction.
 */
using System;
using System.Collections;

namespace track.application.Logic.Objects
{
    public class OperationComparer : IComparer
    {
        private readonly SortDirection m_direction;

        public OperationComparer() { }


        public OperationComparer(SortDirection direction)
        {
            m_direction = direction;
        }

        int IComparer.Compare(Object x, Object y)
        {
            CoreOperations oper1 = (CoreOperations)x;
            CoreOperations oper2 = (CoreOperations)y;
            // Nulls go before every operation in Asc order and after them otherwise; the casts
            // above throw for any argument that is not a CoreOperations.
            if (oper1 == null && oper2 == null)
                return 0;
            else if (oper1 == null && oper2 != null)
                return m_direction == SortDirection.Asc ? -1 : 1;
            else if (oper1 != null && oper2 == null)
                return m_direction == SortDirection.Asc ? 1 : -1;
            else
                return m_direction != SortDirection.Asc ? oper2.OperationTime.CompareTo(oper1.OperationTime) : oper1.OperationTime.CompareTo(oper2.OperationTime);
        }
    }
}
