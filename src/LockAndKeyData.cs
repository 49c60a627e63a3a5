/*
 * A key pickup: the first Character whose top-level object touches it claims it, gets
 * correspondingLock added to its held keys, and the key boinks out. Every pickup increments a
 * count shared by all keys. When the count reaches four, the quest celebration starts and the game
 * returns to the base level once level destruction completes.
 */
using UnityEngine;

public class LockAndKeyData : MonoBehaviour {

    public SelectivelyDestructibleBlock.eTriggerType correspondingLock = SelectivelyDestructibleBlock.eTriggerType.Any;
    private Character claimedBy;
    
    private static uint m_numberCollected = 0;
    
    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.O))
        {
            // Pressing O counts a key without any pickup and runs the same threshold check.
            IncrementKeyCountAndCheck();
        }
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        //If we're already carried by someone, abort
        if (claimedBy != null) return;

        Transform owningGameObject = Utility.GetProgenitor(other.transform);
        Character player = owningGameObject.GetComponentInChildren<Character>();

        //If hitting someone who isn't a character, abort
        if (player == null) return;

        claimedBy = player;
        player.m_heldKeys.Add(correspondingLock);

        Utility.NullGuard(this, (BoinkComponent b) => { b.BoinkOut(); });
        IncrementKeyCountAndCheck();
    }

    private void IncrementKeyCountAndCheck()
    {
        m_numberCollected++;

        if (m_numberCollected >= 4)
        {
            // The count is reset first, so the next four pickups start again from zero. Each time
            // the threshold is reached, CloseAdventureLevel is added to the callback again.
            m_numberCollected = 0;
            QuestManager.staticReference.BeginCelebration(true);

            LevelAssemblerRuleSetBase lvlAssembler = FindObjectOfType<LevelAssemblerRuleSetBase>();
            lvlAssembler.m_destructionCompleteCallback += CloseAdventureLevel;
        }
    }

    public static void CloseAdventureLevel()
    {
        MenuStar.GameHasBeenReset();
        Application.LoadLevel("gunbuds_base_noship");
        UICrafting.sCraftingUiCollection = null;
    }
}
