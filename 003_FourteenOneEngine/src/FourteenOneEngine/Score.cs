/*
 * Holds an immutable pair of point changes, one per player, with addition, subtraction and value
 * equality so that changes can be combined and compared. A Sum extension totals a sequence of
 * them. The two integers serialize under the keys ForPlayer1 and ForPlayer2.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

namespace FourteenOneEngine {
    [Serializable]
    public struct ScoreChange : ISerializable {
        private readonly int _forPlayer1;
        private readonly int _forPlayer2;
        
        public static readonly ScoreChange NONE = new ScoreChange(0,0);
            
        public int ForPlayer1 {
            get { return _forPlayer1; }
        }
    
        public int ForPlayer2 {
            get { return _forPlayer2; }
        }
        
        /// <summary>
        /// Any tag other than ONE selects player two's value.
        /// </summary>
        public int ForPlayer(PlayerPositionTag pl) {
            return (pl == PlayerPositionTag.ONE) ? ForPlayer1 : ForPlayer2;
        }
        
        public ScoreChange(int forPlayer1, int forPlayer2) {
            _forPlayer1 = forPlayer1;
            _forPlayer2 = forPlayer2;
        }
        
        public ScoreChange(SerializationInfo info, StreamingContext context) {
            _forPlayer1 = (int) info.GetValue("ForPlayer1", typeof(int));
            _forPlayer2 = (int) info.GetValue("ForPlayer2", typeof(int));
        }
        
        public void GetObjectData(SerializationInfo info, StreamingContext context) {
            info.AddValue("ForPlayer1", ForPlayer1);	
            info.AddValue("ForPlayer2", ForPlayer2);	
        }

        /// <summary>
        /// Works component by component: (3,0) + (-1,2) gives (2,2). Subtraction works the same
        /// way, so (a + b) - b gives back a.
        /// </summary>
        public static ScoreChange operator +(ScoreChange s1, ScoreChange s2) {
            return new ScoreChange(s1._forPlayer1 + s2._forPlayer1, s1._forPlayer2 + s2._forPlayer2);
        }
        
        public static ScoreChange operator -(ScoreChange s1, ScoreChange s2) {
            return new ScoreChange(s1._forPlayer1 - s2._forPlayer1, s1._forPlayer2 - s2._forPlayer2);
        }
        
        public static bool operator ==(ScoreChange s1, ScoreChange s2) {
            return s1._forPlayer1 == s2._forPlayer1 && s1._forPlayer2 == s2._forPlayer2;
        }
        
        public static bool operator !=(ScoreChange s1, ScoreChange s2) {
            return s1._forPlayer1 != s2._forPlayer1 || s1._forPlayer2 != s2._forPlayer2;
        }
        
        /// <summary>
        /// Matches only a boxed ScoreChange. Null or any other type compares unequal, so the cast
        /// cannot fail.
        /// </summary>
        public override bool Equals(object obj) {
        	return obj != null && obj.GetType() == typeof(ScoreChange) && (this == (ScoreChange) obj);
        }

        /// <summary>
        /// Equal values always have equal sums, which keeps hashing consistent with ==. Swapped
        /// pairs such as (3,1) and (1,3) share a hash.
        /// </summary>
        public override int GetHashCode() {
        	// a cheat
        	return (_forPlayer1 + _forPlayer2).GetHashCode();
        }
    }
    
    public static class ScoreChangeExtension {
    
        /// <summary>
        /// An empty sequence yields (0,0), the same as NONE.
        /// </summary>
        public static ScoreChange Sum(this System.Collections.Generic.IEnumerable<ScoreChange> list) {
        	int sum1 = 0; int sum2 = 0;
        	foreach (ScoreChange score in list) {
        	    sum1 += score.ForPlayer1;
        	    sum2 += score.ForPlayer2;
        	}
        	return new ScoreChange(sum1, sum2);
        }
     }
}
