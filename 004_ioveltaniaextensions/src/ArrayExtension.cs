/*
 * Extension methods for arrays. Some run a callback for each element or index. Some filter or
 * convert elements into a new array or list. Some fill one- and two-dimensional arrays in place.
 * The rest do element-wise arithmetic on ulong, double and BigInteger arrays. The arithmetic
 * methods change the receiving array and return nothing, so a caller that needs the old values
 * must copy the array first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;

namespace io.veltania.extensions
{

	public static class ArrayExtension
	{
		/// <summary>
		/// Enumerates every element of an array of any rank; a two-dimensional array is visited row
		/// by row.
		/// </summary>
		public static void ForEach(this Array arr, Action<object> action)
		{
			foreach (var element in arr)
			{
				action(element);
			}
		}

		/// <summary>
		/// Keeps only elements that pass the `is T` test, so nulls and other types are dropped:
		/// object[]{1, "a", 2}.ToList&lt;int&gt;() gives [1, 2].
		/// </summary>
		public static List<T> ToList<T>(this Array arr)
		{
			List<T> list = new List<T>();
			foreach (var element in arr)
			{
				if (element is T)
				{
					list.Add((T)element);
				}
			}
			return list;
		}

		/// <summary>
		/// populate an existing one dimensional array's elements with a constant value
		/// </summary>
		public static void Populate<T>(this T[] arr, T value)
		{
			// With a reference type, every slot receives the same instance; the parameterless
			// overload below creates a separate object per slot.
			for (int i = 0; i < arr.Length; i++)
			{
				arr[i] = value;
			}
		}

		/// <summary>
		/// populate an existing one dimensional array, creating new objects for each element
		/// </summary>
		public static void Populate<T>(this T[] arr) where T : new()
		{
			for (int i = 0; i < arr.Length; i++)
			{
				arr[i] = new T();
			}
		}

		/// <summary>
		/// populate an existing two dimensional array's element with a constant value
		/// </summary>
		public static void Populate<T>(this T[,] arr, T value)
		{
			for (int i = 0; i < arr.GetLength(0); i++)
			{
				for (int j = 0; j < arr.GetLength(1); j++)
				{
					arr[i, j] = value;
				}
			}
		}

		/// <summary>
		/// populate an existing two dimensional array, creating new objects for each element
		/// </summary>
		public static void Populate<T>(this T[,] arr) where T : new()
		{
			for (int i = 0; i < arr.GetLength(0); i++)
			{
				for (int j = 0; j < arr.GetLength(1); j++)
				{
					arr[i, j] = new T();
				}
			}
		}

		public static void ForEach<T>(this T[] arr, Action<T> action)
		{
			foreach (var element in arr)
			{
				action(element);
			}
		}

		public static void ForEach<T>(this T[] arr, Action<T, int> action)
		{
			for (int i = 0; i < arr.Length; i++)
			{
				action(arr[i], i);
			}
		}

		public static void For<T>(this T[] arr, Action<int> action)
		{
			for (int i = 0; i < arr.Length; i++)
			{
				action(i);
			}
		}

		public static T[] FindAll<T>(this T[] arr, Predicate<T> p)
		{
			// Capacity is preset to the full length so the list never regrows, even when every
			// element matches.
			var tempList = new List<T>(arr.Length);
			foreach (var e in arr)
			{
				if (p(e))
				{
					tempList.Add(e);
				}
			}
			return tempList.ToArray();
		}

		public static TOutput[] ConvertAll<T, TOutput>(this T[] array, Converter<T, TOutput> converter)
		{
			// The output has the same length and index order as the input; output[i] is always the
			// converted array[i].
			var output = new TOutput[array.Length];

			for (int i = 0; i < array.Length; i++)
			{
				output[i] = converter(array[i]);
			}

			return output;
		}

		#region Ulong

		public static void AddElements(this ulong[] array, ulong[] arrayToAdd)
		{
			// Loops over arrayToAdd's length, so the target array must be at least as long; any
			// extra target elements stay unchanged.
			for (int i = 0; i < arrayToAdd.Length; i++)
			{
				array[i] += arrayToAdd[i];
			}
		}

		public static void DivideArrayBy(this ulong[] array, ulong divider)
		{
			for (int i = 0; i < array.Length; i++)
			{
				// Integer division truncates, e.g. 7 / 2 becomes 3; a divider of 0 throws
				// DivideByZeroException.
				array[i] = array[i] / divider;
			}
		}

		public static void DivideArrayBy(this ulong[] array, double divider)
		{
			for (int i = 0; i < array.Length; i++)
			{
				// Convert.ToUInt64 rounds to the nearest integer with ties to even: 5 / 2.0 = 2.5
				// gives 2, and 7 / 2.0 = 3.5 gives 4. A negative or out-of-range quotient,
				// including infinity from a zero divider, throws OverflowException.
				array[i] = Convert.ToUInt64(Convert.ToDouble(array[i]) / divider);
			}
		}

		public static void MultiplyArrayBy(this ulong[] array, ulong multiplier)
		{
			for (int i = 0; i < array.Length; i++)
			{
				array[i] = array[i] * multiplier;
			}
		}

		public static void MultiplyBy(this ulong[] array, double multiplier)
		{
			for (int i = 0; i < array.Length; i++)
			{
				// Same rounding as the double division: 3 * 0.5 = 1.5 gives 2.
				array[i] = Convert.ToUInt64(Convert.ToDouble(array[i]) * multiplier);
			}
		}

		#endregion

		#region Double

		public static void AddElements(this double[] array, double[] arrayToAdd)
		{
			for (int i = 0; i < arrayToAdd.Length; i++)
			{
				array[i] += arrayToAdd[i];
			}
		}

		public static void DivideBy(this double[] array, double divider)
		{
			for (int i = 0; i < array.Length; i++)
			{
				// Floating division by 0 does not throw; it yields Infinity, or NaN for 0 / 0.
				array[i] = array[i] / divider;
			}
		}

		#endregion

		#region BigInteger

		public static void AddElements(this BigInteger[] array, BigInteger[] arrayToAdd)
		{
			for (int i = 0; i < arrayToAdd.Length; i++)
			{
				array[i] += arrayToAdd[i];
			}
		}

		public static void DivideBy(this BigInteger[] array, BigInteger divider)
		{
			for (int i = 0; i < array.Length; i++)
			{
				// BigInteger division truncates toward zero and throws DivideByZeroException for a
				// zero divider.
				array[i] = array[i] / divider;
			}
		}

		#endregion

		#region double[] + BigInteger[]

		public static void AddElements(this double[] array, BigInteger[] arrayToAdd)
		{
			for (int i = 0; i < arrayToAdd.Length; i++)
			{
				// Each BigInteger is converted to double before adding, so very large values lose
				// precision.
				array[i] += (double)arrayToAdd[i];
			}
		}

		public static void DivideBy(this double[] array, BigInteger divider)
		{
			for (int i = 0; i < array.Length; i++)
			{
				array[i] = array[i] / (double)divider;
			}
		}

		#endregion
	}

}
