/*
 * Extension method that returns a window of a sequence after checking the bounds against the
 * element count of the sequence read into an array.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace IntegrationsCommunication.Modbus.Commonn
{
	/// <summary>
	/// Helpers for working with message frames.
	/// </summary>
  internal static class SequenceUtility
  {
    public static IEnumerable<T> Slice<T>(this IEnumerable<T> source, int startIndex, int size)
    {
      if (source == null)
        throw new ArgumentNullException("source");
      var sourceArr = source as T[] ?? source.ToArray();
      var count = sourceArr.Count();
      // startIndex may equal the count, so a size of 0 at the end gives an empty result; with 6
      // items, Slice(4, 2) passes and Slice(5, 2) throws for size.
      if(startIndex < 0 || count < startIndex)
        throw new ArgumentOutOfRangeException("startIndex");
      if (size < 0 || startIndex + size > count)
        throw new ArgumentOutOfRangeException("size");
      
      return sourceArr.Skip(startIndex).Take(size);
    }
    
	}
}
