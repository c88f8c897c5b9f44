using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace track.application.Models
{
    /// <summary>
    /// Typed list of ZkDayScheduleBlock over an ArrayList. Order matters: the formatters read index
    /// i as block number i + 1. Null and non-block values are never stored, but each member handles
    /// them differently: it may ignore them, return -1 or throw.
    /// </summary>
    public class ZkDayScheduleBlockCollection : IList, ICollection, IEnumerable
    {
        /// <summary>
        /// Inner List
        /// </summary>
        private ArrayList arrList = new ArrayList();

        #region IList Members

        /// <summary>
        /// Gets a value indicating whether this instance is read only.
        /// </summary>
        public bool IsReadOnly { get { return arrList.IsReadOnly; } }

        bool IList.IsReadOnly { get { return this.IsReadOnly; } }

        /// <summary>
        /// Gets or sets the <see cref="ZkDayScheduleBlock"/> at the specified index.
        /// </summary>
        public ZkDayScheduleBlock this[int index]
        {
            // This cast cannot fail, because only blocks are ever stored.
            get { return (ZkDayScheduleBlock)arrList[index]; }
            set
            {
                // Assigning null is ignored without error, and the slot keeps its old block.
                if (value != null)
                    arrList[index] = value;
            }
        }
        object IList.this[int index]
        {
            get { return arrList[index]; }
            set
            {
                if (value != null)
                {
                    // A value that is not a block is ignored as well, with no exception.
                    ZkDayScheduleBlock parameter = value as ZkDayScheduleBlock;
                    if (parameter != null)
                        arrList[index] = parameter;
                }
            }
        }

        void IList.RemoveAt(int index)
        {
            this.RemoveAt(index);
        }
        /// <summary>
        /// Removes at.
        /// </summary>
        /// <param name="index">The index.</param>
        public void RemoveAt(int index)
        {
            arrList.RemoveAt(index);
        }

        /// <summary>
        /// Inserts the specified index.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <param name="value">The value.</param>
        public void Insert(int index, ZkDayScheduleBlock value)
        {
            // Unlike Add, Insert throws on null.
            if (value == null)
                throw new ArgumentNullException("value");

            arrList.Insert(index, value);
        }


        /// <summary>
        /// Null or non-block values are ignored without error.
        /// </summary>
        void IList.Remove(object value)
        {
            if (value == null)
                return;

            ZkDayScheduleBlock val = value as ZkDayScheduleBlock;

            if (val == null)
                return;

            Remove(val);
        }
        /// <summary>
        /// Removes the specified value.
        /// </summary>
        /// <param name="value">The value.</param>
        public void Remove(ZkDayScheduleBlock value)
        {
            if (value == null)
                return;

            // Removes only the first match. ZkDayScheduleBlock does not override Equals, so only
            // the same instance matches, not an equal time window.
            arrList.Remove(value);
        }
        /// <summary>
        /// Contains the specified value.
        /// </summary>
        /// <param name="value">The value.</param>
        bool IList.Contains(object value)
        {
            if (value == null)
                return false;

            ZkDayScheduleBlock val = value as ZkDayScheduleBlock;

            if (val == null)
                return false;

            return this.Contains(val);
        }
        /// <summary>
        /// Contains the specified value.
        /// </summary>
        /// <param name="value">The value.</param>
        public bool Contains(ZkDayScheduleBlock value)
        {
            if (value == null)
                return false;

            // Matches by reference, as in Remove.
            return arrList.Contains(value);
        }

        void IList.Clear()
        {
            this.Clear();
        }
        /// <summary>
        /// Clears this instance.
        /// </summary>
        public void Clear()
        {
            arrList.Clear();
        }

        /// <summary>
        /// Indexes the of.
        /// </summary>
        /// <param name="value">The value.</param>
        int IList.IndexOf(object value)
        {
            if (value == null)
                return -1;

            ZkDayScheduleBlock val = value as ZkDayScheduleBlock;

            if (val == null)
                return -1;

            return this.IndexOf(val);
        }
        /// <summary>
        /// Indexes the of.
        /// </summary>
        /// <param name="value">The value.</param>
        public int IndexOf(ZkDayScheduleBlock value)
        {
            if (value == null)
                return -1;

            // Returns the first index of that same instance, or -1.
            return arrList.IndexOf(value);
        }

        void IList.Insert(int index, object value)
        {
            if (value == null)
                throw new ArgumentNullException("value");

            ZkDayScheduleBlock val = value as ZkDayScheduleBlock;

            // Unlike IList.Add, a wrong type throws here rather than returning -1.
            if (val == null)
                throw new ArgumentException("Invalid type", "value");

            this.Insert(index, val);
        }

        /// <summary>
        /// Adds the specified value.
        /// </summary>
        /// <param name="value">The value.</param>
        int IList.Add(object value)
        {
            // Null throws here, while a non-block returns -1 without adding. The typed Add returns
            // -1 for null instead.
            if (value == null)
                throw new ArgumentNullException("value");

            ZkDayScheduleBlock val = value as ZkDayScheduleBlock;

            if (val == null)
                return -1;
            return this.Add(val);
        }
        /// <summary>
        /// Adds the specified.
        /// </summary>
        /// <param name="value">The value.</param>
        public int Add(ZkDayScheduleBlock value)
        {
            // -1 means nothing was added. Otherwise the return value is the new block's index,
            // which makes it block number index + 1.
            if (value == null)
                return -1;
            return arrList.Add(value);
        }

        bool IList.IsFixedSize { get { return IsFixedSize; } }
        /// <summary>
        /// Gets a value indicating whether this instance is fixed size.
        /// </summary>
        public bool IsFixedSize { get { return arrList.IsFixedSize; } }

        #endregion

        #region ICollection Members

        /// <summary>
        /// Gets a value indicating whether this instance is synchronized.
        /// </summary>
        public bool IsSynchronized { get { return arrList.IsSynchronized; } }

        /// <summary>
        /// Gets the count.
        /// </summary>
        public int Count { get { return arrList.Count; } }

        /// <summary>
        /// Copies to..
        /// </summary>
        /// <param name="array">The array.</param>
        /// <param name="index">The index.</param>
        public void CopyTo(Array array, int index)
        {
            arrList.CopyTo(array, index);
        }

        /// <summary>
        /// Gets the sync root.
        /// </summary>
        public object SyncRoot { get { return this; } }

        #endregion

        #region IEnumerable Members

        /// <summary>
        /// Gets the enumerator.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            // Items come back as object and need a cast. Adding or removing items while
            // enumerating makes the next MoveNext throw InvalidOperationException.
            return arrList.GetEnumerator();
        }

        #endregion
    }
}
