using System;
using System.Collections.Generic;
using System.Linq;


namespace io.veltania.math.Graph.Directed
{
    /// <summary>
    /// Represents an object directed graph that is backed by dictionary
    /// </summary>
    /// <typeparam name="T">The vertex type</typeparam>
    public class DictionaryBasedObjectDigraph<T> : ObjectDigraph<T>
    {
        /// <summary>
        /// Each key is a vertex and its set holds the ends of that vertex's outgoing edges. Every
        /// edge end is also kept as a key, so a vertex with no edges still appears with an empty
        /// set.
        /// </summary>
        private Dictionary<T, HashSet<T>> edgeDict;

        /// <summary>
        /// Creates a new object directed graph.
        /// </summary>
        public DictionaryBasedObjectDigraph()
        {
            edgeDict = new Dictionary<T, HashSet<T>>();
        }

        /// <summary>
        /// Creates a new object directed graph with specified initial capacity.
        /// </summary>
        /// <param name="initialCapacity">The number of vertices that the new graph can initially store.</param>
        public DictionaryBasedObjectDigraph(int initialCapacity)
        {
            edgeDict = new Dictionary<T, HashSet<T>>(initialCapacity);
        }

        /// <summary>
        /// Creates a new object directed graph with specified vertices and edges.
        /// </summary>
        /// <param name="vertices">The vertices of the graph.</param>
        /// <param name="edges">The edges of the graph. Must not be null.</param>
        public DictionaryBasedObjectDigraph(IEnumerable<T> vertices, IEnumerable<Tuple<T, T>> edges)
        {
            // The vertex sequence is enumerated twice, once for the capacity and once in the loop
            // below, so a lazy or one-shot sequence is consumed twice.
            edgeDict = new Dictionary<T, HashSet<T>>(vertices.Count());
            foreach (T v in vertices)
                AddVertex(v);
            // Edges whose endpoints were not in the vertex list still get those endpoints added as
            // vertices by AddEdge.
            foreach (var edge in edges)
                AddEdge(edge);
        }

        public override int VertexCount => edgeDict.Keys.Count;

        /// <summary>
        /// A HashSet cannot hold duplicates, so each distinct (start, end) pair counts once. For
        /// example, {a:{b,c}, b:{c}, c:{}} gives 3.
        /// </summary>
        public override int EdgeCount => edgeDict.Keys.Sum(start => edgeDict[start].Count);

        /// <summary>
        /// Gets all the vertices in the graph.
        /// </summary>
        public override IEnumerable<T> Vertices => edgeDict.Keys;

        /// <summary>
        /// Gets all the edges of this graph.
        /// </summary>
        public override IEnumerable<Tuple<T, T>> Edges
        {
            get
            {
                // The edges are materialised into a new list, so a caller can iterate the result
                // while removing edges from the graph.
                List<Tuple<T, T>> edgesToReturn = new List<Tuple<T, T>>();
                foreach (var start in edgeDict.Keys)
                {
                    foreach (var end in edgeDict[start])
                        edgesToReturn.Add(Tuple.Create(start, end));
                }
                return edgesToReturn;
            }
        }

        /// <summary>
        /// Gets all the edges with the specified vertex as the start of the edge.
        /// </summary>
        /// <param name="start">The start node for all the edges to find.</param>
        /// <returns>All the edges with the specified vertex as the start of the edge.</returns>
        public override IEnumerable<Tuple<T, T>> EdgesWithStart(T start)
        {
            // Unlike the Edges property, this result is a lazy projection over the live set.
            // Callers that modify the graph while iterating must copy it first, as the sorts do
            // with ToList.
            if (edgeDict.ContainsKey(start))
                return edgeDict[start].Select(end => new Tuple<T, T>(start, end));
            else return new List<Tuple<T, T>>();
        }

        /// <summary>
        /// Gets all the edges with the specified vertex as the end of the edge.
        /// </summary>
        /// <param name="end">The end node for all the edges to find.</param>
        /// <returns>All the edges with the specified vertex as the end of the edge.</returns>
        public override IEnumerable<Tuple<T, T>> EdgesWithEnd(T end)
        {
            // This scans every vertex's set, so the cost grows with the vertex count rather than
            // the in-degree.
            return edgeDict.Keys.Where(start => edgeDict[start].Contains(end)).Select(start => new Tuple<T, T>(start, end));
        }

        #region IDigraph interface functions

        /// <summary>
        /// Add a new vertex to the graph.
        /// </summary>
        /// <param name="v">The new vertex to add.</param>
        /// <returns>True if successfully added; otherwise false.</returns>
        public override bool AddVertex(T v)
        {
            if (edgeDict.ContainsKey(v) == false)
            {
                // A new vertex starts with an empty outgoing set, which keeps the rule that every
                // vertex is a key.
                edgeDict.Add(v, new HashSet<T>());
                return true;
            }
            return false;
        }

        /// <summary>
        /// Remove the specified vertex from the graph.
        /// </summary>
        /// <param name="v">The vertex to remove from this graph.</param>
        /// <returns>True if successfully removed; otherwise false.</returns>
        public override bool RemoveVertex(T v)
        {
            // Edges pointing at the vertex are cleared from every set before the key itself goes,
            // so no set is left holding a vertex that is no longer a key.
            foreach (var val in edgeDict.Values) val.Remove(v);
            return edgeDict.Remove(v);
        }

        /// <summary>
        /// Add a new edge to the graph given by its start vertex and end vertex.
        /// </summary>
        /// <param name="start">The start of the new edge.</param>
        /// <param name="end">The end the new edge.</param>
        /// <returns>True if successfully added; otherwise false.</returns>
        public override bool AddEdge(T start, T end)
        {
            HashSet<T> endSet;
            // A missing start or end vertex is created implicitly, so adding an edge never fails
            // for lack of vertices.
            if (edgeDict.TryGetValue(start, out endSet))
            {
                if (!edgeDict.ContainsKey(end))
                {
                    edgeDict.Add(end, new HashSet<T>());
                }
                // This returns false only when the edge was already present. A self-loop (start
                // equal to end) takes this branch, because the start key already exists.
                return endSet.Add(end);
            }
            else
            {
                edgeDict.Add(start, new HashSet<T>());
                // The start key was just created here, so this edge is always new and the method
                // returns true.
                edgeDict[start].Add(end);
                // This covers the case where end differs from start. A self-loop already has its
                // key from the line above.
                if (!edgeDict.ContainsKey(end))
                {
                    edgeDict.Add(end, new HashSet<T>());
                }
                return true;
            }
        }

        /// <summary>
        /// Adds the specified edge to the graph.
        /// </summary>
        /// <param name="edge">The edge to add.</param>
        /// <returns>True if successfully added; otherwise false.</returns>
        public override bool AddEdge(Tuple<T, T> edge)
        {
            return AddEdge(edge.Item1, edge.Item2);
        }

        /// <summary>
        /// Removes a specific edge from the graph given its start and end vertex.
        /// </summary>
        /// <param name="start">The start of the edge.</param>
        /// <param name="end">The end of the edge.</param>
        /// <returns>True if successfully removed; otherwise false.</returns>
        public override bool RemoveEdge(T start, T end)
        {
            HashSet<T> endSet;
            // Removing an edge never removes its vertices, so an end vertex with no remaining
            // edges stays in the graph.
            return edgeDict.TryGetValue(start, out endSet) && endSet.Remove(end);
        }

        /// <summary>
        /// Removes a specific edge from the graph.
        /// </summary>
        /// <param name="edge">The edge to remove</param>
        /// <returns>True if successfully removed; otherwise false.</returns>
        public override bool RemoveEdge(Tuple<T, T> edge)
        {
            return RemoveEdge(edge.Item1, edge.Item2);
        }

        /// <summary>
        /// Checks whether a vertex exists.
        /// </summary>
        /// <param name="v">The vertex to check.</param>
        /// <returns>True if the vertex exists; otherwise false.</returns>
        public override bool VertexExists(T v)
        {
            return edgeDict.ContainsKey(v);
        }

        /// <summary>
        /// Checks whether the specified edge exists.
        /// </summary>
        /// <param name="start">The start of the edge.</param>
        /// <param name="end">The end of the edge.</param>
        /// <returns>True if the edge exists; otherwise false.</returns>
        public override bool EdgeExists(T start, T end)
        {
            return edgeDict.ContainsKey(start) && edgeDict[start].Contains(end);
        }

        /// <summary>
        /// Checks whether there are incoming edges connecting to the specified vertex in this graph.
        /// </summary>
        /// <param name="v">The vertex to check.</param>
        /// <returns>True if there are incoming edges; otherwise false.</returns>
        public override bool HasIncoming(T v)
        {
            // This is a linear scan over all edges. It is false for a vertex that is not in the
            // graph.
            return edgeDict.Keys.SelectMany(v1 => edgeDict[v1]).Contains(v);
        }

        /// <summary>
        /// Checks whether there are outgoing edges from the specified vertex in this graph.
        /// </summary>
        /// <param name="v">The vertex to check.</param>
        /// <returns>True if there are outgoing edges; otherwise false.</returns>
        public override bool HasOutgoing(T v)
        {
            return edgeDict.ContainsKey(v) && edgeDict[v].Count > 0;
        }

        /// <summary>
        /// Returns a copy of this graph which has the same set of vertices and edges as this graph.
        /// </summary>
        /// <returns>A copy of this graph</returns>
        public override ObjectDigraph<T> Clone()
        {
            // Vertices are passed as well as edges so that isolated vertices survive the copy. The
            // copy gets new sets but shares the vertex objects.
            return new DictionaryBasedObjectDigraph<T>(this.Vertices, this.Edges);
        }

        #endregion
    }
}
