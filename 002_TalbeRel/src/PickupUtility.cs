using System;
using System.Linq;

namespace TalbeRel
{
    /// <summary>
    /// Pickup any number(s) that is / are matching given condition from elements passed in.
    /// </summary>
    /// <remarks>
    /// <para>Refer to http://www.codeproject.com/KB/cs/genericmathnet.aspx,
    /// the T has to implement the explicit operator conversion between number types,
    /// the boxing / unboxing between different value types are avoided.</para>
    /// <para>Refer to Speed C#, Language Integrated Query, We'll delay evaluations of 
    /// MAX, MIN..., until evoked.</para>
    /// </remarks>
    public class PickupUtility
    {
        /// <summary>
        /// Find out the element whose value is the largest among given(1~2) candidate(s).
        /// </summary>
        /// <typeparam name="T">Implements IComparable interface</typeparam>
        /// <param name="var1">some value</param>
        /// <param name="var2">another value</param>
        /// <returns>The larger number</returns>
        public static T Max<T>(T var1, T var2) where T : IComparable<T>
        {
            // On a tie var2 is returned. var1 must not be null, since CompareTo is called on it.
            return var1.CompareTo(var2) > 0 ? var1 : var2;
        }

        /// <summary>
        /// Find out the element whose value is the smallest among given(1~2) candidate(s).
        /// </summary>
        /// <typeparam name="T">Implements IComparable interface</typeparam>
        /// <param name="var1">some value</param>
        /// <param name="var2">another value</param>
        /// <returns>The smaller number</returns>
        public static T Min<T>(T var1, T var2) where T : IComparable<T>
        {
            // On a tie var1 is returned, so for equal values Min and Max hand back different
            // arguments.
            return var1.CompareTo(var2) <= 0 ? var1 : var2;
        }

        /// <summary>
        /// Check whether given value is between these two candidates.
        /// </summary>
        /// <typeparam name="T">Implements IComparable interface</typeparam>
        /// <param name="var1">some value</param>
        /// <param name="smaller">the smaller limit</param>
        /// <param name="larger">the larger limit</param>
        /// <returns>the dist varriable is between smaller and larger varriables</returns>
        /// <exception cref="ArgumentException">smaller is not smaller than larger.</exception>
        /// <remarks>
        /// Implemented from http://en.wikipedia.org/wiki/Generics_in_Java#Type_inference
        /// </remarks>
        public static T Between<T>(T var1, T smaller, T larger) where T : IComparable<T>
        {
            // Equal bounds are accepted, and the result is then always that bound.
            if (smaller.CompareTo(larger) > 0)
            {
                throw new ArgumentException();
            }

            // Clamps into the bounds: with 0 and 10, 15 gives 10, -3 gives 0 and 5 gives 5.
            T ret = Max<T>(var1, smaller);
            return Min<T>(ret, larger);
        }

        /// <summary>
        /// Range does not order its ends, so a range whose Start is after its End makes this throw
        /// ArgumentException.
        /// </summary>
        public static T Between<T>(T var1, Range<T> range) where T : IComparable<T>, IComparable
        {
            return Between<T>(var1, range.Start, range.End);
        }
    }
}
