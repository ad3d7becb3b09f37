namespace io.veltania.math.Graph.Directed
{
	/// <summary>
	/// Base of the object graphs.
	/// </summary>
	public abstract class ObjectGraph<T>
	{
	}
}
