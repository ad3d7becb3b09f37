/*
 * Divides doubles, returning 0 instead of Infinity or NaN for a zero denominator.
 */
namespace io.veltania.extensions
{
	public static class OperatorExtension
	{
		public static double SafeDivideBy(this double numerator, double denominator)
		{
			if (denominator != 0)
			{
				return numerator / denominator;
			}
			return 0;
		}
	}
}
