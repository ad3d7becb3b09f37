/*
 * Exercises DictionaryBasedObjectDigraph: editing, cloning, both topological sorts and cycle
 * rejection. It also exercises the tick-counting triggers from io.veltania.system. The Graph
 * helper reads each two-letter string as an edge from its first letter to its second, adding
 * vertices as needed.
 */
using System;
using System.Collections.Generic;
using io.veltania.math.Graph.Directed;
using io.veltania.system;
using Xunit;

namespace FourteenOne.Tests
{
	public class GraphAndSystemTests
	{
		/// <summary>
		/// Only the first two characters of each string are used, so every string needs at least
		/// two.
		/// </summary>
		private static DictionaryBasedObjectDigraph<string> Graph(params string[] edges)
		{
			var g = new DictionaryBasedObjectDigraph<string>();
			foreach (var e in edges)
				g.AddEdge(e.Substring(0, 1), e.Substring(1, 1));
			return g;
		}

		[Fact]
		public void EditingKeepsVerticesAndEdgesConsistent()
		{
			var g = Graph("ab", "bc", "ac");
			// A repeated edge returns false and leaves both counts unchanged.
			Assert.False(g.AddEdge("a", "b"));
			Assert.Equal(3, g.VertexCount);
			Assert.Equal(3, g.EdgeCount);

			// Removing c also drops bc and ac, which leaves only ab: b keeps an incoming edge but
			// has no outgoing one.
			Assert.True(g.RemoveVertex("c"));
			Assert.Equal(1, g.EdgeCount);
			Assert.False(g.HasOutgoing("b"));
			Assert.True(g.HasIncoming("b"));

			Assert.True(g.RemoveEdge("a", "b"));
			Assert.False(g.RemoveEdge("a", "b"));
			Assert.True(g.VertexExists("b"));

			// The clone has its own edges, so adding b→a to it leaves g unchanged.
			var copy = g.Clone();
			copy.AddEdge("b", "a");
			Assert.False(g.EdgeExists("b", "a"));
		}

		[Fact]
		public void TopologicalSortsPutEveryVertexAfterItsPredecessors()
		{
			var g = Graph("ab", "bc", "dc", "ac");
			// e has no edges, yet both sorts must still list it, which makes five vertices.
			g.AddVertex("e");
			foreach (var sorted in new[] { g.TopologicalSort(), g.DepthFirstTopologicalSort() })
			{
				Assert.Equal(5, sorted.Count);
				foreach (var edge in g.Edges)
					Assert.True(sorted.IndexOf(edge.Item1) < sorted.IndexOf(edge.Item2));
			}
			// Here the depth-first sort gives a, b, c, with the isolated d last.
			Assert.Equal(new List<string> { "a", "b", "c", "d" }, Graph("ab", "bc").WithVertex("d").DepthFirstTopologicalSort());
			// Sorting leaves all four edges in place.
			Assert.Equal(4, g.EdgeCount);
		}

		[Fact]
		public void SortsRefuseCycles()
		{
			// b and c form a cycle, so both sorts throw, and the three edges remain afterwards.
			var g = Graph("ab", "bc", "cb");
			Assert.Throws<Exception>(() => g.TopologicalSort());
			Assert.Throws<Exception>(() => g.DepthFirstTopologicalSort());
			Assert.Equal(3, g.EdgeCount);
		}

		[Fact]
		public void TickCountActionRunsOnItsLastTick()
		{
			int runs = 0;
			// With a count of 2, the first RecordTick returns true without running the action; the
			// second runs it and returns false.
			var action = new TickCountTriggeredAction(() => runs++, 2);
			Assert.True(action.RecordTick());
			Assert.Equal(0, runs);
			Assert.False(action.RecordTick());
			Assert.Equal(1, runs);
		}

		[Fact]
		public void TickCountDelegateHandsOnItsResult()
		{
			object result = null;
			// The first number is the tick count and the rest are the arguments, so one tick calls
			// 2 + 3 and hands 5 to the event.
			var d = new TickCountTriggeredDelegate(new Func<int, int, int>((x, y) => x + y), 1, 2, 3);
			d.TargetDelegateCalled += (sender, o) => result = o;
			Assert.False(d.RecordTick());
			Assert.Equal(5, result);
		}
	}

	/// <summary>
	/// WithVertex returns the same graph so that a vertex can be added inside an expression.
	/// </summary>
	internal static class GraphTestExtension
	{
		public static DictionaryBasedObjectDigraph<string> WithVertex(this DictionaryBasedObjectDigraph<string> g, string v)
		{
			g.AddVertex(v);
			return g;
		}
	}
}
