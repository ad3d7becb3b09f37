/*
 * Builds the one shared catalogue of scoreboard layouts: the constructor reads each layout type's
 * ScoreboardClassAttribute by reflection to take its Identifier, then pairs it with a display
 * name, a key string and three flags in a ScoreboardDescriptor. Instance creates the catalogue on
 * first access and hands back that same object afterwards, and AllScoreboards exposes the entries
 * in the order they were added, which is the order any code binding to or iterating it will see.
 */
using System.Collections.ObjectModel;

using FourteenOneEngine.ScoreBoards;
using System.Reflection;

namespace FourteenOneEngine
{
    public class Scoreboards
    {
        /// <summary>
        /// Backing store for Instance; it stays null until the first get, and because both this
        /// field and the constructor are public, other code can also replace it or build separate
        /// catalogues.
        /// </summary>
        public static Scoreboards _instance;
        public static Scoreboards Instance
                        {
            get
            {
                // Lazy creation: the constructor and its reflection lookups run only when no
                // instance is held yet.
                if (_instance == null)
                {
                    _instance = new Scoreboards();
                }
                return _instance;
            }
        }

        /// <summary>
        /// The private setter keeps the collection reference fixed after construction, though items
        /// can still be added or removed through it, which raises CollectionChanged.
        /// </summary>
        public ObservableCollection<ScoreboardDescriptor> AllScoreboards { get; private set; }

        public Scoreboards()
        {
            AllScoreboards = new ObservableCollection<ScoreboardDescriptor>();

            // Passing false reads only attributes declared directly on the type, and indexing [0]
            // throws IndexOutOfRangeException if the type has none, so every listed type must
            // declare a ScoreboardClassAttribute.
            ScoreboardClassAttribute classAttribute = (ScoreboardClassAttribute)typeof(PresentationScreen141Ball).GetCustomAttributes(typeof(ScoreboardClassAttribute), false)[0];
            AllScoreboards.Add(new ScoreboardDescriptor(classAttribute.Identifier, "Presentation round logo", "PresentationRoundLogo", true, false, true));
            
            classAttribute = (ScoreboardClassAttribute)typeof(SplitBlocks).GetCustomAttributes(typeof(ScoreboardClassAttribute), false)[0];
            AllScoreboards.Add(new ScoreboardDescriptor(classAttribute.Identifier, "Symetric corners", "SymetricCorners", true, false, true));

            classAttribute = (ScoreboardClassAttribute)typeof(FullInfoBar).GetCustomAttributes(typeof(ScoreboardClassAttribute), false)[0];
            AllScoreboards.Add(new ScoreboardDescriptor(classAttribute.Identifier, "Full symetric horizontal bar", "FullSymetricHorizontalBar", true, false, true));
            
            classAttribute = (ScoreboardClassAttribute)typeof(JaggedCorners).GetCustomAttributes(typeof(ScoreboardClassAttribute), false)[0];
            AllScoreboards.Add(new ScoreboardDescriptor(classAttribute.Identifier, "Jagged symetric corners", "JaggedSymetricCorners", true, false, true));
            
            classAttribute = (ScoreboardClassAttribute)typeof(BlockBare).GetCustomAttributes(typeof(ScoreboardClassAttribute), false)[0];
            AllScoreboards.Add(new ScoreboardDescriptor(classAttribute.Identifier, "Compact stacked", "CompactStacked", false, false, false));
            
            classAttribute = (ScoreboardClassAttribute)typeof(LineBare).GetCustomAttributes(typeof(ScoreboardClassAttribute), false)[0];
            AllScoreboards.Add(new ScoreboardDescriptor(classAttribute.Identifier, "Compact horizontal", "CompactHorizontal", false, false, false));
            
            classAttribute = (ScoreboardClassAttribute)typeof(SplitBlocksRackByRack).GetCustomAttributes(typeof(ScoreboardClassAttribute), false)[0];
            AllScoreboards.Add(new ScoreboardDescriptor(classAttribute.Identifier, "Symetric corners - Rack by rack", "SymetricCornersRackByRack", true, false, true));

            classAttribute = (ScoreboardClassAttribute)typeof(JaggedCornersRackByRack).GetCustomAttributes(typeof(ScoreboardClassAttribute), false)[0];
            AllScoreboards.Add(new ScoreboardDescriptor(classAttribute.Identifier, "Jagged symetric corners - Rack by rack", "JaggedSymetricCornersRackByRack", true, false, true));
            
            classAttribute = (ScoreboardClassAttribute)typeof(OverlayStats).GetCustomAttributes(typeof(ScoreboardClassAttribute), false)[0];
            AllScoreboards.Add(new ScoreboardDescriptor(classAttribute.Identifier, "Overlay stats", "OverlayStats", false, false, true));
            
            // Full screen
            classAttribute = (ScoreboardClassAttribute)typeof(FullScreenBoard).GetCustomAttributes(typeof(ScoreboardClassAttribute), false)[0];
            // Last entry, and the only one whose second flag is true.
            AllScoreboards.Add(new ScoreboardDescriptor(classAttribute.Identifier, "Full screen", "FullScreen", true,true,false));
        }
    }
}
