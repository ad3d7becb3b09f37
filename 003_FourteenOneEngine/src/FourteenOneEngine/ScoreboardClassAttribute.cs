/*
 * Tags a scoreboard class with an identifier and board type; allowed once per class and not
 * inherited by subclasses.
 */
using System;

namespace FourteenOneEngine
{
    [AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = false)]
    public class ScoreboardClassAttribute : Attribute
    {
        public string Identifier { get; set; }
        public ScoreboardType BoardType { get; set; }

        public ScoreboardClassAttribute()
        {
        }
    }
}
