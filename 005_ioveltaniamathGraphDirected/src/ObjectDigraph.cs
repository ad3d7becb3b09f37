using System;
using System.Collections.Generic;
using System.Linq;

namespace io.veltania.math.Graph.Directed
{
	/// <summary>
	/// Subclasses supply the storage. The sort methods rely only on the abstract members and on
	/// Clone, which must return an independent graph because the sorts remove edges from it.
	/// </summary>
	public abstract class ObjectDigraph<T> : ObjectGraph<T>
	{
		#region IDirectedGraph interface functions

		/// <summary>
		/// Add a new vertex to the graph.
		/// </summary>
		/// <param name="v">The new vertex to add.</param>
		/// <returns>True if successfully added; otherwise false.</returns>
		public abstract bool AddVertex(T v);

		/// <summary>
		/// Adds a new edge to the graph given by its start vertex and end vertex.
		/// </summary>
		/// <param name="start">The start of the new edge.</param>
		/// <param name="end">The end the new edge.</param>
		/// <returns>True if successfully added; otherwise false.</returns>
		public abstract bool AddEdge(T start, T end);

		/// <summary>
		/// Adds the specified edge to the graph.
		/// </summary>
		/// <param name="edge">The edge to add.</param>
		/// <returns>True if successfully added; otherwise false.</returns>
		public abstract bool AddEdge(Tuple<T, T> edge);

		/// <summary>
		/// Remove the specified vertex from the graph.
		/// </summary>
		/// <param name="v">The vertex to remove from this graph.</param>
		/// <returns>True if successfully removed; otherwise false.</returns>
		public abstract bool RemoveVertex(T v);

		/// <summary>
		/// Removes a specific edge from the graph given its start and end vertex.
		/// </summary>
		/// <param name="start">The start of the edge.</param>
		/// <param name="end">The end of the edge.</param>
		/// <returns>True if successfully removed; otherwise false.</returns>
		public abstract bool RemoveEdge(T start, T end);

		/// <summary>
		/// Removes a specific edge from the graph.
		/// </summary>
		/// <param name="edge">The edge to remove</param>
		/// <returns>True if successfully removed; otherwise false.</returns>
		public abstract bool RemoveEdge(Tuple<T, T> edge);

		/// <summary>
		/// Checks whether a vertex exists.
		/// </summary>
		/// <param name="v">The vertex to check.</param>
		/// <returns>True if the vertex exists; otherwise false.</returns>
		public abstract bool VertexExists(T v);

		/// <summary>
		/// Checks whether the specified edge exists.
		/// </summary>
		/// <param name="start">The start of the edge.</param>
		/// <param name="end">The end of the edge.</param>
		/// <returns>True if the edge exists; otherwise false.</returns>
		public abstract bool EdgeExists(T start, T end);

		/// <summary>
		/// Gets the number of vertices in the graph.
		/// </summary>
		public abstract int VertexCount { get; }

		/// <summary>
		/// Gets the number of edges in the graph.
		/// </summary>
		public abstract int EdgeCount { get; }

		/// <summary>
		/// Gets all the vertices in the graph.
		/// </summary>
		public abstract IEnumerable<T> Vertices { get; }

		/// <summary>
		/// Gets all the edges of this graph.
		/// </summary>
		public abstract IEnumerable<Tuple<T, T>> Edges { get; }

		/// <summary>
		/// Gets all the edges with the specified vertex as the start of the edge.
		/// </summary>
		/// <param name="start">The start node for all the edges to find.</param>
		/// <returns>All the edges with the specified vertex as the start of the edge.</returns>
		public abstract IEnumerable<Tuple<T, T>> EdgesWithStart(T start);

		/// <summary>
		/// Gets all the edges with the specified vertex as the end of the edge.
		/// </summary>
		/// <param name="end">The end node for all the edges to find.</param>
		/// <returns>All the edges with the specified vertex as the end of the edge.</returns>
		public abstract IEnumerable<Tuple<T, T>> EdgesWithEnd(T end);

		/// <summary>
		/// Checks whether there are incoming edges connecting to the specified vertex in this graph.
		/// </summary>
		/// <param name="v">The vertex to check.</param>
		/// <returns>True if there are incoming edges; otherwise false.</returns>
		public abstract bool HasIncoming(T v);

		/// <summary>
		/// Checks whether there are outgoing edges from the specified vertex in this graph.
		/// </summary>
		/// <param name="v">The vertex to check.</param>
		/// <returns>True if there are outgoing edges; otherwise false.</returns>
		public abstract bool HasOutgoing(T v);

		/// <summary>
		/// Returns a copy of this graph which has the same set of vertices and edges as this graph.
		/// </summary>
		/// <returns>A copy of this graph</returns>
		public abstract ObjectDigraph<T> Clone();

		#endregion

		#region Common Graph Algorithms

		/// <summary>
		/// Does a topological sort on this graph.
		/// The sorting order is not necessarily unique; there can be more than one valid sorting order.
		/// </summary>
		/// <returns>A list of vertices sorted in topological order.</returns>
		public List<T> TopologicalSort()
		{
			// The sort works on a copy because it removes edges destructively, which leaves this
			// graph unchanged.
			var workingGraph = this.Clone();
			List<T> topoSorted = new List<T>();

			// The starting set holds every vertex that has no incoming edge. If the graph is
			// non-empty and every vertex lies on a cycle, this set is empty and the loop does not
			// run.
			HashSet<T> vertexSet =
				new HashSet<T>(workingGraph.Vertices.Where(e => !workingGraph.HasIncoming(e)));

			while (vertexSet.Count > 0)
			{
				// The order in which a HashSet is enumerated is unspecified, so which of several
				// ready vertices comes first is not defined.
				T v = vertexSet.First();
				vertexSet.Remove(v);

				topoSorted.Add(v);

				foreach (var edge in workingGraph.EdgesWithStart(v).ToList()) // ToList to prevent modification while iterating
				{
					workingGraph.RemoveEdge(edge);
					T endV = edge.Item2;
					// A vertex becomes ready only once its last incoming edge is gone, so every
					// predecessor is listed before it.
					if (!workingGraph.HasIncoming(endV))
						vertexSet.Add(endV);
				}
			}

			// Any edge left over belongs to, or hangs off, a cycle that was never reached by a
			// vertex without incoming edges. A graph without cycles always ends with zero edges.
			if (workingGraph.EdgeCount > 0)
				throw new Exception("The directed graph has cycles.");

			return topoSorted;
		}

		/// <summary>
		/// Does a depth first topological sort on this graph.
		/// The sorting order is not necessarily unique; there can be more than one valid sorting order.
		/// </summary>
		/// <returns>A list of vertices sorted in topological order.</returns>
		public List<T> DepthFirstTopologicalSort()
		{
			var workingGraph = Clone();
			var sortedList = new List<T>();

			// The roots are reversed before being pushed, so the first root in Vertices order is
			// popped first.
			var dfs = new Stack<T>(workingGraph.Vertices.Where(v => !workingGraph.HasIncoming(v)).Reverse());

			while (dfs.Count > 0)
			{
				// Popping the most recently readied vertex makes the sort follow one branch as
				// deep as possible before moving to another root. For roots [a, d] and edges a→b
				// and b→c, the result is a, b, c, d.
				var v = dfs.Pop();

				sortedList.Add(v);

				foreach (var edge in workingGraph.EdgesWithStart(v).ToList()) // ToList to prevent modification while iterating
				{
					workingGraph.RemoveEdge(edge);
					var vertex = edge.Item2;
					// As in TopologicalSort, a vertex is pushed only after all of its incoming
					// edges are removed, so it is pushed exactly once.
					if (!workingGraph.HasIncoming(vertex))
						dfs.Push(vertex);
				}
			}

			// The cycle check is the same as in TopologicalSort: edges left over mean that some
			// vertex never lost all of its incoming edges.
			if (workingGraph.EdgeCount > 0)
				throw new Exception("The directed graph has cycles.");

			return sortedList;
		}

		#endregion
	}
}
