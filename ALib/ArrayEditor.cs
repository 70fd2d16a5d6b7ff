using System;

namespace ALib
{
    public class ArrayEditor<T>
    {
        /// <summary>
        /// Returns count items of array starting at index.
        /// </summary>
        public static T[] GetRange(T[] array, int index, int count)
        {
            var ret = new T[count];
            Array.Copy(array, index, ret, 0, count);
            return ret;
        }
    }
}
