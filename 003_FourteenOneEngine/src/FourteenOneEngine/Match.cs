/*
 * Declares the match data model: an abstract element type reporting score change, meta event type
 * and optional player, built on an empty serializable base, and a Match holding its elements in a
 * list.
 */
using System;
using System.Collections.Generic;

namespace FourteenOneEngine
{
    [Serializable()]
    public abstract class Redoable
    {
        protected Redoable()
        {
        }
    }

    [Serializable()]
    public abstract class MatchElement : Redoable
    {
        public abstract ScoreChange GetScoreChange();
        public abstract MetaPlayEventType GetMetaPlayEventType();
        public abstract PlayerPositionTag? GetAssociatedPlayer();
    }

    public class Match
    {
        /// <summary>
        /// Only Match can replace the list; callers change its contents through the list itself.
        /// </summary>
        public List<MatchElement> Elements { get; private set; }

        public Match()
        {
            Elements = new List<MatchElement>();
        }
    }


    public class MatchEvent
    {
        public PlayerPositionTag Tag { get; private set; }
        public MetaPlayEventType MetaPlayEvent { get; private set; }
    }
}
