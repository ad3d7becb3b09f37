#nullable enable

using System;

namespace ca.veltania
{
	public static class AppInfo
	{
		/// <summary>
		/// The platform line separator.
		/// </summary>
		public static readonly string LineReturn = Environment.NewLine;
	}
}
