/*
 * Holds a quest's data and two text helpers. QuestObjectiveText lists each required event with its
 * quantity. GetTextBasedOnChoices picks a branch of the flavor or return text whose bracketed
 * predicate names a completed quest.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

public class Quest : MonoBehaviour
{
	public bool areMinorQuestsChoices;
	public List<Quest> minorQuests;
	public List<QuestManager.eQuestEvent> requiredEvents;
	public List<int> requiredEventsQty;

	public LevelChunk.eTileSet tileSet;
	public float challengeLevel;
	public bool isDark;

	public List<Quest> questsUnlockedUponCompletion;

	// set up in VariableContent
	[HideInInspector]
	public string unlocalizedQuestName;
	[HideInInspector]
	public string unlocalizedFlavorText;
	[HideInInspector]
	public string unlocalizedReturnText;
	[HideInInspector]
	public LocalizableText m_optionText;
	[HideInInspector]
	public LocalizableText m_flavorText;
	[HideInInspector]
	public LocalizableText m_returnText;
	
	// set up by editor and VariableContent
	public List<GameObject> ridiculousTreasureOverridePrefabs;
	public List<GameObject> nonEliteEnemyOverridePrefabs;
	public List<GameObject> eliteEnemyOverridePrefabs;
	public List<GameObject> destructibleOverridePrefabs;
	
	public Quest runTimeParent;
	
	public int playersCompleted;
	
	
	public static string QuestObjectiveText( Quest q )
	{
		System.Text.StringBuilder sb = new System.Text.StringBuilder();
		// requiredEventsQty is read at the same index, so it must be at least as long as
		// requiredEvents; lines are joined by newlines with none trailing.
		for ( int ii = 0; ii < q.requiredEvents.Count; ii++ )
		{
			sb.Append(" * " + q.requiredEvents[ii] + ": " + q.requiredEventsQty[ii] );
			if ( ii + 1 < q.requiredEvents.Count )
			{
				sb.Append("\n");
			}
		}
		return sb.ToString();
	}
	
	public static string GetTextBasedOnChoices( Quest q, bool isReturn = false )
	{
		string returnString = isReturn ? q.m_returnText.ToString() : q.m_flavorText.ToString();
		
		if ( false == returnString.Contains( "[" ) )
			return returnString;
		
		// Matches each bracketed segment, e.g. "[QuestA][Go left][QuestB][Go right]" yields four
		// matches read as predicate/text pairs.
		string pattern = "\\[[^\\]]*\\]";
		MatchCollection allMatches = Regex.Matches(returnString, pattern);
		if (allMatches.Count % 2 != 0) // we should have an even number of match pairs
		{
			Debug.LogError("Branching choices detected with no predicate in quest " + q.name);
			return returnString;
		}
		char[] delimiters = { '[', ']' };
		
		// Pairs are tried in order and the first predicate naming a completed quest wins; with
		// QuestA complete the example returns "Go left". If none match, the whole text is returned
		// unchanged.
		for (int ii = 0; ii < allMatches.Count-1; ii += 2)
		{
			string predicateQuestName = allMatches[ii].ToString().Trim(delimiters);
			if (QuestManager.IsQuestComplete(predicateQuestName))
			{
				// this is the winner, we will return it
				return allMatches[ii+1].ToString().Trim(delimiters);
			}
		}
		
		Debug.LogError("Unable to find satisfactory branch predicate in quest " + q.name);
		return returnString;

	}
	
}
