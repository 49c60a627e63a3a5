/*
 * Keeps one character's completed quest names and new-game-plus counter.
 * ServerRequestQuestCompletion packs the list into an RPC to the server. AdvanceNewGameCounter
 * lifts the counter one past the manager's multiplier and writes it back, so QuestManager.Init
 * must have run first.
 */
using UnityEngine;
using System.Collections.Generic;

public class QuestProgressionTracker : MonoBehaviour
{
    public List<string> completedQuests;
    public int newGamePlusCounter = 0;


	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

    [RPC]
    void ServerRequestQuestCompletion()
    {
        Character player = GetComponent<Character>();
        if ( !player )
        {
            return;
        }

        // The names go as one space-separated string, which an RPC can carry.
        string questString = string.Empty;
        foreach( string s in completedQuests )
        {
            // Each name is followed by a space, so the names a and b become "a b " with a trailing
            // space.
            questString += s + " ";
        }

        GetComponent<NetworkView>().RPC( "ClientQuestDataChunk", RPCMode.Server, NetworkManager.staticManager.myConnectionIndex, player.localPlayerIndex, questString );
    }

    public void AdvanceNewGameCounter()
    {
        // Example: multiplier 2 and counter 1 give 3, so the list is cleared and both the counter
        // and the multiplier become 3.
        int ngLevelForThisLevel = QuestManager.staticReference.cachedNGPlusStatus + 1;

        if (ngLevelForThisLevel > newGamePlusCounter)
        {
            newGamePlusCounter = ngLevelForThisLevel;
            completedQuests = new List<string>();

            QuestManager.staticReference.cachedNGPlusStatus = newGamePlusCounter;
        }
    }
}
