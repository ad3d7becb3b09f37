/*
 * Checks the ca.veltania.extensions helpers by their visible results: verbose exception text with
 * WCF fault details, compact type names, enum listings, a live read-only set view, and list,
 * string and number helpers. Each check builds a small input and asserts the exact output.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using ca.veltania.extensions;
using Xunit;

namespace FourteenOne.Tests
{
	public class CaVeltaniaExtensionsTests
	{
		[Fact]
		public void VerboseStringListsFaultDetailAndInnerExceptions()
		{
			// ExceptionDetail keeps the inner chain, so the fault carries a server-side exception
			// with its own inner one, and both messages must show in the text.
			var detail = new ExceptionDetail(new InvalidOperationException("server side", new ArgumentException("deeper")));
			var fault = new FaultException<ExceptionDetail>(detail, "fault");
			var e = new Exception("outer", fault);

			string text = e.ToVerboseString("|");

			Assert.StartsWith("|Type=Exception|Message=outer", text);
			Assert.Contains("|InnerException=|Type=FaultException`1", text);
			Assert.Contains("|ExceptionDetail=|Type=System.InvalidOperationException|Message=server side", text);
			Assert.Contains("|Message=deeper", text);
			// With no separator given, the text starts with Environment.NewLine.
			Assert.StartsWith(Environment.NewLine + "Type=", new Exception("x").ToVerboseString());
		}

		[Fact]
		public void CompactNameNamesNestedGenericsAndArrays()
		{
			Assert.Equal("List<List<Int32>>", typeof(List<List<int>>).CompactName());
			Assert.Equal("Dictionary<String, Int32[][]>", typeof(Dictionary<string, int[][]>).CompactName());
			// A nested type prints only its own name with its arguments, not the outer List.
			Assert.Equal("Enumerator<Int32>", typeof(List<int>.Enumerator).CompactName());
		}

		[Fact]
		public void EnumHelpersListValuesOnlyForTheirOwnType()
		{
			// Pairs come in declaration order, so GetRange(1, 1) takes the second pair, Monday
			// with value 1.
			Assert.Equal(new[] { Tuple.Create("Monday", 1) }, new List<Tuple<string, int>>(typeof(DayOfWeek).GetEnumNameValuePairs()).GetRange(1, 1));
			Assert.Equal(7, new List<DayOfWeek>(typeof(DayOfWeek).GetEnumValues<DayOfWeek>()).Count);
			// Asking for int values of an enum type gives null rather than converted values.
			Assert.Null(typeof(DayOfWeek).GetEnumValues<int>());
		}

		[Fact]
		public void ReadOnlySetViewFollowsTheLiveSet()
		{
			var set = new HashSet<int> { 1 };
			var view = set.AsReadOnly();
			// Adding an array adds each item and skips duplicates, so {1} becomes {1, 2, 3}, and
			// the view sees all three.
			set.Add(new[] { 2, 2, 1, 3 });

			Assert.Equal(3, view.Count);
			Assert.True(view.Contains(3));
			Assert.Equal(new[] { 1, 2, 3 }, new List<int>(view));
		}

		[Fact]
		public void ListHelpersRefillAndPickDistinctItems()
		{
			var list = new List<int> { 7, 8 };
			// The old items are replaced, not kept: {7, 8} becomes three zeros.
			list.InitializeWithDefault(3);
			Assert.Equal(new[] { 0, 0, 0 }, list);

			var source = new List<int> { 1, 2, 3, 4, 5 };
			// Picking all five items returns them in some order and leaves the source as it was;
			// asking for six throws.
			var picked = source.PickRandom(5);
			picked.Sort();
			Assert.Equal(source, picked);
			Assert.Equal(new[] { 1, 2, 3, 4, 5 }, source);
			Assert.Throws<ArgumentOutOfRangeException>(() => source.PickRandom(6));

			Assert.True(source.TrueForAllIndex((x, i) => x == i + 1));
			Assert.False(source.TrueForAllIndex((x, i) => i < 4));
		}

		[Fact]
		public void StringAndNumberHelpers()
		{
			Assert.Equal("ababab", "ab".Repeat(3));
			// Each invalid character, here '/' and '\0', becomes an underscore.
			Assert.Equal("a_b_c", "a/b\0c".ToValidFilename());
			Assert.Equal("abc", " a b c ".RemoveSpaces());
			Assert.Equal(2.5, 5.0.SafeDivideBy(2));
			// A zero divisor gives 0 rather than infinity.
			Assert.Equal(0, 4.0.SafeDivideBy(0));
		}
	}
}
