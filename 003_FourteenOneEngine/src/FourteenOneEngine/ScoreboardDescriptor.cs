/*
 * Describes one selectable scoreboard by identifier, name, default file name, and sizing and
 * opacity flags. It also maps an identifier to its window class by reflection. The label of a
 * board's category is found in two steps: the class's ScoreboardClassAttribute gives a BoardType
 * value, and that enum field's ScoreboardTypeAttribute gives the label.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows;
using FourteenOneEngine.ScoreBoards;

namespace FourteenOneEngine
{
    public class ScoreboardDescriptor
    {
	public String Id {get; private set;}
	public String Name {get; private set;}
	public String DefaultFilename {get; private set;}
	public Boolean PreserveWidth {get; private set;}
	public Boolean PreserveHeight {get; private set;}
	public Boolean SupportsOpacity {get; private set;}

	public String BoardTypeDisplayLabel 
	{
	    get 
	    {
		    var bt = 
			GetScoreboardTypeWithIdentifier(Id).
			    GetCustomAttributes(typeof(ScoreboardClassAttribute), false)[0] as 
			    ScoreboardClassAttribute;
		    return (typeof(ScoreboardType).GetField(bt.BoardType.ToString())
			.GetCustomAttributes(typeof(ScoreboardTypeAttribute), false)[0]
			    as ScoreboardTypeAttribute).DisplayLabel;
	    }
	}

	public ScoreboardDescriptor(String id, String name, String defaultFilename, Boolean keepWidth, Boolean keepHeight, Boolean supportsOpacity) {
	    Id = id;
	    Name = name;
	    DefaultFilename = defaultFilename;
	    PreserveWidth = keepWidth;
	    PreserveHeight = keepHeight;
	    SupportsOpacity = supportsOpacity;
	}

	/// <summary>
	/// First throws if no class in the SplitBlocks namespace implements IScoreboard with this
	/// identifier. Every IScoreboard class there must carry ScoreboardClassAttribute, since the
	/// filter reads it without a null check.
	/// </summary>
	public static Type GetScoreboardTypeWithIdentifier (string identifier) {
	   var assembly = Assembly.GetExecutingAssembly();
	    Type returnType = assembly.GetTypes().First( t => t.IsClass && t.Namespace == typeof(SplitBlocks).Namespace
		    && t.GetInterfaces().Contains(typeof(IScoreboard))
		    && (((ScoreboardClassAttribute)(t.GetCustomAttribute(typeof(ScoreboardClassAttribute)))).Identifier == identifier));
		return returnType;
	}
    }
}
