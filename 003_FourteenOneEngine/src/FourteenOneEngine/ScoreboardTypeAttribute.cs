/*
 * Attaches a display label to an enum field, read back by
 * ScoreboardDescriptor.BoardTypeDisplayLabel.
 */
using System;

namespace FourteenOneEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public class ScoreboardTypeAttribute : Attribute
    {
	public String DisplayLabel {get; set;}

	public ScoreboardTypeAttribute() {
	}
    }
}
