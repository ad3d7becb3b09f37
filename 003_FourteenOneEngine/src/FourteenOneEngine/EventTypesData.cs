/*
 * Builds one shared set of lookup tables for pool-match events. The tables hold format strings
 * that turn an event into a log line, the points and ball count each play type is worth, and lists
 * used for membership tests such as which plays end a turn or a run. The only constructor is
 * private, so the Instance getter creates the tables on first access and returns that same object
 * afterwards. Every property returns the live collection it wraps, so a change made through one
 * caller is seen by all others.
 */
using System.Collections.Generic;

namespace FourteenOneEngine
{
       /// <summary>
       /// Holds data only: after the constructor fills the collections, no member of this class
       /// changes them again.
       /// </summary>
       public class EventTypesData
       {
           /// <summary>
           /// Set by the Instance getter on first use; because it is public, assigning null here
           /// makes the next Instance access build a fresh set of tables.
           /// </summary>
           public static EventTypesData _instance = null;
   
           /// <summary>
           /// Keyed by match-level events (start, lag, break choice, result, adjustments, rack
           /// start) rather than by shots.
           /// </summary>
           public Dictionary<MetaPlayEventType, string> _metaPlayEventTypeToDescFormatStringDict = null;
           public Dictionary<PlayEventType, string> _playEventTypeToDescFormatStringDict = null;
           /// <summary>
           /// Signed score change per play type, with fouls negative and pocketing positive.
           /// </summary>
           Dictionary<PlayEventType, int> _pointsPerPlayEventType = null;
           Dictionary<PlayEventType, int> _ballsPocketedPerPlayEventType = null;
           /// <summary>
           /// Four play types after which the shooter no longer has the table.
           /// </summary>
           List<PlayEventType> _playerLosingTurnEventTypes = null;
           List<PlayEventType> _ballMakingEventTypes = null;
           /// <summary>
           /// Play types that interrupt a streak of consecutive fouls; FOUL and BREAK_FOUL are
           /// deliberately absent.
           /// </summary>
           List<PlayEventType> _foulRunEndingEventTypes = null;
   
           List<PlayEventType> _runEndingEventTypes = null;
           List<PlayEventType> _shotTimeContributingEventTypes = null;
           
           /// <summary>
           /// Lazy creation: the constructor runs on the first read and later reads return the
           /// stored object.
           /// </summary>
           public static EventTypesData Instance {
               get {
                   if (_instance == null)
                       _instance = new EventTypesData();
   
                   return _instance;
               }
           }
   
           /// <summary>
           /// Returns the dictionary object itself, not a copy.
           /// </summary>
           public Dictionary<MetaPlayEventType, string> MetaPlayTypeToDescFormatStringDict {
               get { return _metaPlayEventTypeToDescFormatStringDict; }
           }
   
           public Dictionary<PlayEventType, string> PlayEventTypeToDescFormatStringDict {
               get { return _playEventTypeToDescFormatStringDict; }
           }
   
           /// <summary>
           /// Indexing with any of the fourteen play types added in the constructor succeeds; any
           /// other value throws KeyNotFoundException.
           /// </summary>
           public Dictionary<PlayEventType, int> PointsPerPlayEventType {
               get { return _pointsPerPlayEventType;  }
           }
   
           public Dictionary<PlayEventType, int> BallsPocketedPerPlayEventType {
               get { return _ballsPocketedPerPlayEventType; } 
           }
   
           public List<PlayEventType> PlayerLosingTurnTypes {
               get { return _playerLosingTurnEventTypes; }
           }
           public List<PlayEventType> BallMakingEventTypes {
               get { return _ballMakingEventTypes; }
           }
   
           public List<PlayEventType> FoulRunEndingEventTypes {
               get { return _foulRunEndingEventTypes; }
           }
   
           public List<PlayEventType> RunEndingEventTypes {
               get { return _runEndingEventTypes; }
           }
   
           public List<PlayEventType> ShotTimeContributingEventTypes {
               get { return _shotTimeContributingEventTypes; }
           }
   
           /// <summary>
           /// Private, so Instance is the only way to obtain the tables; Dictionary.Add throws on a
           /// duplicate key, so listing a type twice here would fail on first access.
           /// </summary>
           EventTypesData() {
               _metaPlayEventTypeToDescFormatStringDict = new Dictionary<MetaPlayEventType, string>();
   
               // ---- Match events
               _metaPlayEventTypeToDescFormatStringDict.Add(MetaPlayEventType.MATCH_STARTS,
                   "Event #{0}: Match started.");
               // Each string is a String.Format pattern whose argument positions are shared by all
               // events: {0} is the event number and {1} the acting player, so callers pass one
               // argument array in a fixed order.
               _metaPlayEventTypeToDescFormatStringDict.Add(MetaPlayEventType.WINS_LAG,
                   "Event #{0}: {1} wins lag.");
               _metaPlayEventTypeToDescFormatStringDict.Add(MetaPlayEventType.TAKE_BREAKSHOT,
                   "Event #{0}: {1} chose to TAKE the break.");
               _metaPlayEventTypeToDescFormatStringDict.Add(MetaPlayEventType.GIVE_BREAKSHOT,
                   "Event #{0}: {1} chose to GIVE the break.");
               _metaPlayEventTypeToDescFormatStringDict.Add(MetaPlayEventType.FORFEITS,
                   "Event #{0}: {1} forfeited, loses the match");
               _metaPlayEventTypeToDescFormatStringDict.Add(MetaPlayEventType.IS_DISQUALIFIED,
                   "Event #{0}: {1} is disqualified, loses the match.");
               _metaPlayEventTypeToDescFormatStringDict.Add(MetaPlayEventType.WINS,
                   "Event #{0}: {1} wins the match.");
               // Uses positions {2} to {6}, so the argument array must have at least seven entries
               // or String.Format throws FormatException.
               _metaPlayEventTypeToDescFormatStringDict.Add(MetaPlayEventType.ADJUSTMENT,
                   "Event #{0}: Score adjustement {2}: {4} - {3}: {5}. Reason: '{6}'");
               // Reads position {8}, while the play strings below use {8} as a timer, so the same
               // slot carries different values depending on the event kind.
               _metaPlayEventTypeToDescFormatStringDict.Add(MetaPlayEventType.RACK, "Event #{0}: Rack #{8} starting.");
   
               // The timer pattern m\:ss\.f escapes the colon and dot for a TimeSpan-style custom
               // format, so a value of 65.3 seconds prints as 1:05.3.
               _playEventTypeToDescFormatStringDict = new Dictionary<PlayEventType, string>();
               // ---- Scoresheet, 5 good ones
               _playEventTypeToDescFormatStringDict.Add(PlayEventType.POCKET_1_BALL,
                   "Event #{0}: {1} pocketed 1 ball. Timer: {8:m\\:ss\\.f}");
               _playEventTypeToDescFormatStringDict.Add(PlayEventType.POCKET_2_BALLS,
                   "Event #{0}: {1} pocketed 2 balls. Timer: {8:m\\:ss\\.f}");
               _playEventTypeToDescFormatStringDict.Add(PlayEventType.POCKET_3_BALLS,
                   "Event #{0}: {1} pocketed 3 balls. Timer: {8:m\\:ss\\.f}");
               _playEventTypeToDescFormatStringDict.Add(PlayEventType.POCKET_4_BALLS,
                   "Event #{0}: {1} pocketed 4 balls. Timer: {8:m\\:ss\\.f}");
               _playEventTypeToDescFormatStringDict.Add(PlayEventType.POCKET_5_BALLS,
                   "Event #{0}: {1} pocketed 5 balls. Timer: {8:m\\:ss\\.f}");
               
               // ---- Scoresheet, 5 bads
               _playEventTypeToDescFormatStringDict.Add(PlayEventType.LEGAL_NO_BALL,
                   "Event #{0}: {1} pocketed no ball on a legal shot. Intent: {7}. Timer: {8:m\\:ss\\.f}");
               // LEGAL_NO_BALL and FOUL also read {7}, the shot intent, which the pocketing
               // strings never read.
               _playEventTypeToDescFormatStringDict.Add(PlayEventType.FOUL,
                   "Event #{0}: {1} fouled (-1 point). Intent: {7}. Timer: {8:m\\:ss\\.f}");
               _playEventTypeToDescFormatStringDict.Add(PlayEventType.THREE_FOUL_RERACK,
                   "Event #{0}: {1} committed a third consecutive foul (-15 points).");
               _playEventTypeToDescFormatStringDict.Add(PlayEventType.OPPONENT_DIDNT_WARN,
                   "Event #{0}: {1} was not warned on the second foul. Play continued.");
               _playEventTypeToDescFormatStringDict.Add(PlayEventType.BREAK_FOUL,
                   "Event #{0}: {1} committed a breaking foul (-2 points). Timer: {8:m\\:ss\\.f}");
               // ---- Scoresheet, neutral
               _playEventTypeToDescFormatStringDict.Add(PlayEventType.ACCEPT_ON_BREAK_FOUL,
                   "Event #{0}: {1} accepted the position after a breaking foul.");
               _playEventTypeToDescFormatStringDict.Add(PlayEventType.RERACK_ON_BREAK_FOUL,
                   "Event #{0}: {1} refused the position after a breaking foul.");
               _playEventTypeToDescFormatStringDict.Add(PlayEventType.IN_RACK_ADJUSTMENT,
                   "Event #{0}: Score was adjusted {2}: {4} - {3}: {5}. Reason: '{6}'");
               // Reads position {10}, so formatting this entry needs an argument array of at least
               // eleven values.
               _playEventTypeToDescFormatStringDict.Add(PlayEventType.RACK_ENDS, "Event #{0}: Rack #{10} started.");
               
               // One entry per play type with a key in the play format dictionary, so the two
               // dictionaries share the same fourteen keys.
               _pointsPerPlayEventType = new Dictionary<PlayEventType, int>();
               _pointsPerPlayEventType.Add(PlayEventType.POCKET_1_BALL, 1);
               _pointsPerPlayEventType.Add(PlayEventType.POCKET_2_BALLS, 2);
               _pointsPerPlayEventType.Add(PlayEventType.POCKET_3_BALLS,3);
               _pointsPerPlayEventType.Add(PlayEventType.POCKET_4_BALLS, 4);
               _pointsPerPlayEventType.Add(PlayEventType.POCKET_5_BALLS, 5);
               _pointsPerPlayEventType.Add(PlayEventType.LEGAL_NO_BALL, 0);
               _pointsPerPlayEventType.Add(PlayEventType.FOUL, -1);
               // A third consecutive foul is worth -15 here, while a single FOUL is -1 and
               // BREAK_FOUL is -2.
               _pointsPerPlayEventType.Add(PlayEventType.THREE_FOUL_RERACK, -15);
               _pointsPerPlayEventType.Add(PlayEventType.OPPONENT_DIDNT_WARN, 0);
               _pointsPerPlayEventType.Add(PlayEventType.BREAK_FOUL, -2);
               _pointsPerPlayEventType.Add(PlayEventType.ACCEPT_ON_BREAK_FOUL, 0);
               _pointsPerPlayEventType.Add(PlayEventType.RERACK_ON_BREAK_FOUL, 0);
               _pointsPerPlayEventType.Add(PlayEventType.IN_RACK_ADJUSTMENT, 0);
               _pointsPerPlayEventType.Add(PlayEventType.RACK_ENDS, 0);
   
               // balls pocketed
               _ballsPocketedPerPlayEventType = new Dictionary<PlayEventType, int>();
               // Ball counts match the point values for the five pocketing types and are 0 for
               // every other type, so a foul never adds to the ball total.
               _ballsPocketedPerPlayEventType.Add(PlayEventType.POCKET_1_BALL, 1);
               _ballsPocketedPerPlayEventType.Add(PlayEventType.POCKET_2_BALLS, 2);
               _ballsPocketedPerPlayEventType.Add(PlayEventType.POCKET_3_BALLS, 3);
               _ballsPocketedPerPlayEventType.Add(PlayEventType.POCKET_4_BALLS, 4);
               _ballsPocketedPerPlayEventType.Add(PlayEventType.POCKET_5_BALLS, 5);
               _ballsPocketedPerPlayEventType.Add(PlayEventType.LEGAL_NO_BALL, 0);
               _ballsPocketedPerPlayEventType.Add(PlayEventType.FOUL, 0);
               _ballsPocketedPerPlayEventType.Add(PlayEventType.THREE_FOUL_RERACK, 0);
               _ballsPocketedPerPlayEventType.Add(PlayEventType.OPPONENT_DIDNT_WARN, 0);
               _ballsPocketedPerPlayEventType.Add(PlayEventType.BREAK_FOUL, 0);
               _ballsPocketedPerPlayEventType.Add(PlayEventType.ACCEPT_ON_BREAK_FOUL, 0);
               _ballsPocketedPerPlayEventType.Add(PlayEventType.RERACK_ON_BREAK_FOUL, 0);
               _ballsPocketedPerPlayEventType.Add(PlayEventType.IN_RACK_ADJUSTMENT, 0);
               _ballsPocketedPerPlayEventType.Add(PlayEventType.RACK_ENDS, 0);
   
               // BREAK_FOUL and THREE_FOUL_RERACK are not listed, so a Contains test on this list
               // is false for them.
               _playerLosingTurnEventTypes = new List<PlayEventType>();
               _playerLosingTurnEventTypes.Add(PlayEventType.LEGAL_NO_BALL);
               _playerLosingTurnEventTypes.Add(PlayEventType.FOUL);
               _playerLosingTurnEventTypes.Add(PlayEventType.ACCEPT_ON_BREAK_FOUL);
               _playerLosingTurnEventTypes.Add(PlayEventType.OPPONENT_DIDNT_WARN);
   
               // Exactly the five types whose ball count in the table above is greater than zero.
               _ballMakingEventTypes = new List<PlayEventType>();
               _ballMakingEventTypes.Add(PlayEventType.POCKET_1_BALL);
               _ballMakingEventTypes.Add(PlayEventType.POCKET_2_BALLS);
               _ballMakingEventTypes.Add(PlayEventType.POCKET_3_BALLS);
               _ballMakingEventTypes.Add(PlayEventType.POCKET_4_BALLS);
               _ballMakingEventTypes.Add(PlayEventType.POCKET_5_BALLS);
   
               // Every pocketing type, LEGAL_NO_BALL and THREE_FOUL_RERACK appear; a Contains test
               // is false for FOUL, BREAK_FOUL and the neutral types.
               _foulRunEndingEventTypes = new List<PlayEventType>();
               _foulRunEndingEventTypes.Add(PlayEventType.POCKET_1_BALL);
               _foulRunEndingEventTypes.Add(PlayEventType.POCKET_2_BALLS);
               _foulRunEndingEventTypes.Add(PlayEventType.POCKET_3_BALLS);
               _foulRunEndingEventTypes.Add(PlayEventType.POCKET_4_BALLS);
               _foulRunEndingEventTypes.Add(PlayEventType.POCKET_5_BALLS);
               _foulRunEndingEventTypes.Add(PlayEventType.LEGAL_NO_BALL);
               _foulRunEndingEventTypes.Add(PlayEventType.THREE_FOUL_RERACK);
               // PlayEventType.OPPONENT_DIDNT_WARN not counted (ideally we'd track when the warning was given)
   
               _runEndingEventTypes = new List<PlayEventType>();
               // Only three types: LEGAL_NO_BALL, FOUL and BREAK_FOUL; a pocketing type or
               // THREE_FOUL_RERACK does not appear here.
               _runEndingEventTypes.Add(PlayEventType.LEGAL_NO_BALL);
               _runEndingEventTypes.Add(PlayEventType.FOUL);
               _runEndingEventTypes.Add(PlayEventType.BREAK_FOUL);
               // PlayEventType.OPPONENT_DIDNT_WARN not counted (ideally we'd track when the warning was given)
   
               _shotTimeContributingEventTypes = new List<PlayEventType>();
               // The eight shot types that carry a timer in their format string, which excludes
               // the neutral decisions and adjustments.
               _shotTimeContributingEventTypes.Add(PlayEventType.POCKET_1_BALL);
               _shotTimeContributingEventTypes.Add(PlayEventType.POCKET_2_BALLS);
               _shotTimeContributingEventTypes.Add(PlayEventType.POCKET_3_BALLS);
               _shotTimeContributingEventTypes.Add(PlayEventType.POCKET_4_BALLS);
               _shotTimeContributingEventTypes.Add(PlayEventType.POCKET_5_BALLS);
               _shotTimeContributingEventTypes.Add(PlayEventType.LEGAL_NO_BALL);
               _shotTimeContributingEventTypes.Add(PlayEventType.FOUL);
               _shotTimeContributingEventTypes.Add(PlayEventType.BREAK_FOUL);
               // PlayEventType.THREE_FOUL_RERACK not counted (it is always the end of a shot time)
           }
       }
}
