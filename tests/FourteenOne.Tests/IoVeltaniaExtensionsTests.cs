/*
 * Checks the io.veltania.extensions helpers by their results. Covered are type names, filenames,
 * strings and numbers, live read-only views, and list, array, collection, dictionary and
 * enumerable helpers. Here ToVerboseString must give exactly Exception.ToString.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Numerics;
using io.veltania.extensions;
using Xunit;

namespace FourteenOne.Tests
{
	public class IoVeltaniaExtensionsTests
	{
		[Fact]
		public void CompactNameNamesNestedGenerics()
		{
			Assert.Equal("List<List<Int32>>", typeof(List<List<int>>).CompactName());
			Assert.Equal("Int32[][]", typeof(int[][]).CompactName());
			// A class nested in a generic type shows its own name with the outer type's arguments.
			Assert.Equal("KeyCollection<String, Int32>", typeof(Dictionary<string, int>.KeyCollection).CompactName());
			Assert.Null(typeof(DayOfWeek).GetEnumValues<int>());
		}

		[Fact]
		public void ValidFilenameFoldsRunsOfInvalidCharactersAndTrailingDots()
		{
			// Each run of invalid characters becomes one underscore: "//" gives one, and the
			// trailing ".." gives one more.
			Assert.Equal("a_b_", "a//b..".ToValidFilename());
			Assert.Equal("x-x-", "x-".Repeat(2));
			Assert.Equal("ab", "a b".RemoveSpaces());
			Assert.Equal(0, 1.0.SafeDivideBy(0));
		}

		[Fact]
		public void ReadOnlySetViewFollowsTheLiveSet()
		{
			var set = new HashSet<string>();
			var view = set.AsReadOnly();
			set.Add(new[] { "a", "a", "b" });
			Assert.Equal(2, view.Count);
			Assert.True(view.Contains("b"));
		}

		[Fact]
		public void ListHelpersRefillAndPickDistinctItems()
		{
			var list = new List<int> { 9 };
			// Initialize replaces the single 9 with two 7s.
			list.Initialize(2, 7);
			Assert.Equal(new[] { 7, 7 }, list);

			var source = new List<int> { 1, 2, 3 };
			var picked = source.PickRandom(3);
			picked.Sort();
			Assert.Equal(source, picked);
			Assert.Throws<ArgumentOutOfRangeException>(() => source.PickRandom(4));
			Assert.False(source.TrueForAllIndex((x, i) => i < 2));
		}

		[Fact]
		public void ArrayHelpersFilterFillAndScale()
		{
			Array mixed = new object[] { 1, "two", 3 };
			// Only elements that are int are kept, so "two" is dropped.
			Assert.Equal(new List<int> { 1, 3 }, mixed.ToList<int>());

			var grid = new int[2, 3];
			// Populate fills all six cells of the 2 by 3 grid with 4, giving a sum of 24.
			grid.Populate(4);
			Assert.Equal(24, SumOf(grid));

			var values = new ulong[] { 5, 7 };
			// Adding zeros keeps 5 and 7. Dividing by 2.0 gives 2.5 and 3.5, which come back as 2
			// and 4, the even neighbours. Dividing by 2UL then truncates to 1 and 2, and a zero
			// divisor throws.
			values.AddElements(new ulong[] { 0, 0 });
			values.DivideArrayBy(2.0);
			Assert.Equal(new ulong[] { 2, 4 }, values);
			values.DivideArrayBy(2UL);
			Assert.Equal(new ulong[] { 1, 2 }, values);
			Assert.Throws<DivideByZeroException>(() => values.DivideArrayBy(0UL));

			var doubles = new double[] { 1, 2 };
			// 1 + 1 and 2 + 2 give 2 and 4; halved, they are 1 and 2 again.
			doubles.AddElements(new BigInteger[] { 1, 2 });
			doubles.DivideBy(new BigInteger(2));
			Assert.Equal(new double[] { 1, 2 }, doubles);

			Assert.Equal(new[] { 2, 4 }, new[] { 1, 2, 3, 4 }.FindAll(x => x % 2 == 0));
			Assert.Equal(new[] { "1", "2" }, new[] { 1, 2 }.ConvertAll(x => x.ToString()));
		}

		private static int SumOf(int[,] grid)
		{
			int sum = 0;
			foreach (int v in grid)
				sum += v;
			return sum;
		}

		[Fact]
		public void CollectionHelpersRefillTestRangesAndRemove()
		{
			var c = new Collection<int> { 9 };
			// InitializeWithValue replaces the 9 with three 2s.
			c.InitializeWithValue(3, 2);
			Assert.Equal(new[] { 2, 2, 2 }, c);
			c.Add(5);
			// The upper bound 3 is not checked, so the 5 at index 3 stays outside the range. A
			// range reaching 5 passes the count of 4 and throws.
			Assert.True(c.TrueForIndexRange(0, 3, x => x == 2));
			Assert.False(c.TrueForAll(x => x == 2));
			Assert.Throws<ArgumentOutOfRangeException>(() => c.TrueForIndexRange(2, 5, x => true));
			// Every 2 is removed, leaving one item, so picking two throws.
			c.RemoveIf(x => x == 2);
			Assert.Equal(new[] { 5 }, c);
			Assert.Throws<ArgumentOutOfRangeException>(() => c.PickRandom(2));
		}

		[Fact]
		public void DictionaryRoundTripsThroughTuplesAndRejectsDuplicateKeys()
		{
			var dict = new Dictionary<int, double> { { 1, 1.5 }, { 2, 2.5 } };
			// The view follows the dictionary: after key 3 is added, it counts three.
			var view = dict.AsReadOnly();
			dict[3] = 3.5;
			Assert.Equal(3, view.Count);

			// Keys become strings; index 2 holds the third pair added, ("3", 3.5), and converting
			// back gives the original dictionary.
			var byName = dict.ToTupleList<int, double, string>((int k) => k.ToString());
			Assert.Equal(Tuple.Create("3", 3.5), byName[2]);
			Assert.Equal(dict, byName.FromTupleList((string k) => int.Parse(k)));

			var duplicates = new List<Tuple<int, string>> { Tuple.Create(1, "a"), Tuple.Create(1, "b") };
			// Two tuples with key 1 make the conversion throw ArgumentException.
			Assert.Throws<ArgumentException>(() => duplicates.FromTupleList());
		}

		[Fact]
		public void EnumerableHelpers()
		{
			IEnumerable<int> numbers = new List<int> { 1, 2, 3, 2 };
			// Every 2 is removed, not just the first, so 1 and 3 remain.
			Assert.Equal(new[] { 1, 3 }, numbers.ExceptElementsOf(new[] { 2 }));
			Assert.Equal(new[] { 1, 2, 3, 2, 5 }, numbers.Append(new[] { 5 }));
			Assert.Equal(2, numbers.IndexOfFirst(x => x == 3));
			Assert.Equal(-1, numbers.IndexOfFirst(x => x == 4));
			// Called through the class so that it does not bind to LINQ's Count; duplicates still
			// count, giving 4.
			Assert.Equal(4, EnumerableExtension.Count(numbers));
			Assert.False(numbers.AllEquals());
			// An empty sequence counts as all equal.
			Assert.True(new int[0].AllEquals());
			Assert.True(new[] { 2, 2 }.AllEquals());
		}

		[Fact]
		public void VerboseStringIsTheExceptionText()
		{
			var e = new InvalidOperationException("boom");
			Assert.Equal(e.ToString(), e.ToVerboseString("|"));
		}
	}
}
