namespace ca.veltania.extensions
{
	public static class OperatorExtension
	{
		/// <summary>
		/// Divides the number by the denominator, or returns 0 when the denominator is 0.
		/// </summary>
		/// <param name="numerator">The number that will be divided by the parameter</param>
		/// <param name="denominator">The number used to divide the original number</param>
		/// <returns>The quotient, or 0 when the denominator is 0.</returns>
		public static double SafeDivideBy(this double numerator, double denominator)
		{
			// Only an exact zero denominator is caught; 4.0 by 0.0 gives 0 rather than infinity.
			if (denominator != 0)
				return numerator / denominator;
			return 0;
		}
	}
}
