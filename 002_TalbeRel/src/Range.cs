/*
 * Holds a start and end value of a comparable type and tests whether a value lies between them,
 * with each bound independently inclusive or exclusive. The base class keeps the values as given,
 * with no ordering. DateTimeRange orders its two times on construction, while DateRange starts
 * with both bounds at DateTime.MinValue.
 */
using System;


namespace TalbeRel
{
    public class Range<T> : IRange<T>, ICloneable<IRange<T>>, ICloneable where T : IComparable
    {
        protected T _start = default(T);

        protected T _end = default(T);

        public Range() { }

        public Range(T start, T end)
        {
            _start = start;
            _end = end;
        }

        private void verify()
        {
            if (_start.CompareTo(_end) > 0)
            {
                T t = _start;
                _start = _end;
                _end = t;
            }
        }

        public T Start
        {
            get
            {
                return _start;
            }
            set
            {
                _start = value;
            }
        }

        public T End
        {
            get
            {
                return _end;
            }
            set
            {
                _end = value;
            }
        }

        public bool Hits(T value)
        {
            return Hits(value, true, true);
        }

        /// <summary>
        /// Compares against the start first, then the end. With start 1 and end 5, the value 5
        /// passes when containsLarger is true but fails when it is false, and 1 fails when
        /// containsSmaller is false. If start is greater than end, every value fails one of the two
        /// checks.
        /// </summary>
        public bool Hits(T value, bool containsSmaller, bool containsLarger)
        {
            // For value types such as DateTime this comparison is never true, so only
            // reference-type nulls return early.
            if (value == null)
            {
                return false;
            }
            int ret = value.CompareTo(_start);
            if (containsSmaller)
            {
                if (ret < 0)
                {
                    return false;
                }
            }
            else
            {
                if (ret <= 0)
                {
                    return false;
                }
            }

            ret = value.CompareTo(_end);
            if (containsLarger)
            {
                if (ret > 0)
                {
                    return false;
                }
            }
            else
            {
                if (ret >= 0)
                {
                    return false;
                }
            }

            return true;
        }


        /// <summary>
        /// Builds a fresh Range&lt;T&gt; and fills both bounds through CopyFrom, so a clone of a
        /// derived range comes back as a plain Range&lt;T&gt;.
        /// </summary>
        public object Clone()
        {
            Range<T> cloned = new Range<T>();
            cloned.CopyFrom(this);
            return cloned;
        }

        /// <summary>
        /// Throws ArgumentNullException for a null source. Otherwise it takes Start and End as
        /// given, without reordering.
        /// </summary>
        public void CopyFrom(IRange<T> other)
        {
            if (other == null)
            {
                throw new ArgumentNullException("IRange<T> other");
            }
            _start = other.Start;
            _end = other.End;
        }
    }

    public class DateRange : Range<DateTime>
    {
        public DateRange()
        {
            _start = DateTime.MinValue;
            _end = DateTime.MinValue;
        }
    }

    public class DateTimeRange : Range<DateTime>
    {
        public DateTimeRange()
        {
            initInstance(DateTime.MinValue, DateTime.MaxValue);
        }

        public DateTimeRange(DateTime tm1, DateTime tm2)
        {
            initInstance(tm1, tm2);
        }

        /// <summary>
        /// Min and Max put the earlier time in start and the later in end, so the arguments may be
        /// passed in either order.
        /// </summary>
        private void initInstance(DateTime tm1, DateTime tm2)
        {
            _start = PickupUtility.Min(tm1, tm2);
            _end = PickupUtility.Max(tm1, tm2);
        }
    }
}
