/*
 * Runs the quest buddy's story panel, which shows a quest's text page by page, offers that quest's
 * incomplete minor quests as up to four button choices, and then begins the chosen quest and swaps
 * the scene to the quest background. NewQuestBegun starts a coroutine that waits for the level to
 * settle and then fills m_lines, the queue of pages. Input in Update and AdvanceBuddyText pops
 * pages and moves m_state from advanceable to waiting for a choice. ProceedToQuest hands off to
 * ShowBackground through the camera's pop-in callbacks, and QueueHideBackground later undoes it
 * the same way.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Shows the quest buddy's story text for the current quest, lets the players pick one of the
/// incomplete minor quests and then swaps the scene over to the quest background.
/// </summary>
public class QuestBuddyUI : MonoBehaviour {
	
	/// <summary>
	/// Screen rectangle for the current page, drawn under the GUI matrix from TrackingCamera.
	/// </summary>
	public Rect m_textBox;
	/// <summary>
	/// One entry per page. OnGUI draws only the front entry, and advancing dequeues it.
	/// </summary>
	private Queue<string> m_lines = new Queue<string>();
	
	private static QuestBuddyUI s_instance;
	private Quest m_currentQuest;
	/// <summary>
	/// Number of incomplete minor quests listed in the options page. It gates the B, X and Y
	/// buttons and the number of prompt icons shown.
	/// </summary>
	private int m_optionCount;

	//SFX components
	public Transform m_advanceIcon;
	/// <summary>
	/// Prompt icons indexed by option. Index i must exist for every option counted in
	/// m_optionCount.
	/// </summary>
	public List<Transform> m_optionPromptIcons;

	/// <summary>
	/// Registers this object as the single instance that the static entry points forward to. A
	/// second object disables itself and logs both names instead.
	/// </summary>
	public void Init()
	{
		if(s_instance)
		{
			enabled = false;
			Debug.LogError("Multiple QuestBuddyUI objects, first was " + s_instance.name + ", next was " + name);
		}
		else
		{
			s_instance = this;
		}
	}
	
	void Update()
	{
		if( Input.GetKeyDown(KeyCode.Backspace))
		{
			QuestManager.staticReference.DebugForceCompleteActiveQuest();
		}

		// A zero scale means the panel is hidden, so no further input is read.
		if(transform.localScale.sqrMagnitude == 0)
			return;
		
		if(m_state == state.eWaitingForInput)
		{
			// The buttons map A to option 0 through Y to option 3. Each is accepted only when that
			// many options exist; for example, with two options X and Y are ignored.
			if (Utility.IsAnyonePressing("A") > 0)
				ChooseOption(0);
			else if (Utility.IsAnyonePressing("B")>0 && m_optionCount>1)
				ChooseOption(1);
			else if (Utility.IsAnyonePressing("X") > 0 && m_optionCount > 2)
				ChooseOption(2);
			else if (Utility.IsAnyonePressing("Y") > 0 && m_optionCount > 3)
				ChooseOption(3);	
		}
		else if (m_state == state.eAdvanceable && !NetworkManager.staticManager.m_isStoryMode)
		{
			// Once only, not on every frame the panel takes to shrink.
			m_state = state.eInactive;
			ProceedToQuest();
			NetworkManager.staticManager.GenerateLevel();
		}
		else if (m_state == state.eAdvanceable && Utility.IsAnyonePressing("A")>0)
		{
			// In story mode, each A press shows the next page.
			AdvanceBuddyTextInternal();
		}
	}
	
	void ChooseOption(int choice)
	{
		// Leaving the waiting state first keeps Update from starting a second ceremony while this
		// one runs.
		m_state = state.eInactive;
		StartCoroutine(OptionChosenCeremony(choice));
	}
	
	/// <summary>
	/// Plays the choice animation, leaves only the chosen quest's name on the panel, and then
	/// begins that quest.
	/// </summary>
	IEnumerator OptionChosenCeremony(int choice)
	{
		for(int i=0; i < m_optionCount; i++)
		{
			if (i == choice)
				m_optionPromptIcons[i].GetComponent<BoinkComponent>().ReBoink();
			else
				m_optionPromptIcons[i].GetComponent<BoinkComponent>().BoinkOut();
		}
		yield return new WaitForSeconds(0.5f);
		m_lines = new Queue<string>();
		// Rebuilds the options page so that only the chosen name keeps its text, with the other
		// slots blank.
		QueueMinorQuestNames(choice);
		yield return new WaitForSeconds(0.5f);

		m_optionPromptIcons[choice].GetComponent<BoinkComponent>().ReBoink();
		yield return new WaitForSeconds(1f);
		m_optionPromptIcons[choice].GetComponent<BoinkComponent>().ReBoink();
		yield return new WaitForSeconds(1f);
		m_optionPromptIcons[choice].GetComponent<BoinkComponent>().BoinkOut();
		yield return new WaitForSeconds(1f);
		
		// Built in the same order and with the same completion filter as QueueMinorQuestNames, so
		// `choice` selects the same quest that the player saw in that slot.
		List<Quest> incompleteMinorQuests = new List<Quest>();
		foreach(Quest q in m_currentQuest.minorQuests)
		{
			if( !QuestManager.IsQuestComplete(q) )
			{
				incompleteMinorQuests.Add(q);
			}
		}
		QuestManager.staticReference.BeginQuest(incompleteMinorQuests[choice]);
	}
	
	public void OnGUI()
	{
		GUI.matrix = TrackingCamera.guiMatrix;
		// Text is drawn only in story mode and only when a body skin is set.
		if (m_lines.Count>0 && UIGameStatus.activeBodyTextSkin != null && NetworkManager.staticManager.m_isStoryMode)
		{
			GUI.Label(m_textBox, m_lines.Peek(), UIGameStatus.activeBodyTextSkin);
		}
	}

	/// <summary>
	/// eInactive ignores input, eAdvanceable pages through text, and eWaitingForInput reads option
	/// buttons.
	/// </summary>
	enum state
	{
		eInactive,
		eAdvanceable,
		eWaitingForInput
	};
	state m_state;
	
	public static void AdvanceBuddyText()
	{
		if(!s_instance)
		{
			return;
		}
		
		s_instance.AdvanceBuddyTextInternal();
	}
	
	//Call this from whenever you want. But you shouldn't keep 
	//calling NewQuestBegun-- repeat calls are going to get ignored from the same quest passed in
	//
	public static void NewQuestBegun(Quest newQuest, bool isForced = false )
	{
		if(!s_instance)
		{
			return;
		}
		
		s_instance.NewQuestBegunInternal(newQuest, isForced);
	}

	/// <summary>
	/// Resets the option count so the next options page counts afresh. Then it restarts the delayed
	/// fill of the panel.
	/// </summary>
	private void NewQuestBegunInternal(Quest newQuest, bool isForced=false)
	{
		if( m_currentQuest == newQuest && !isForced )
			return;
		
		m_currentQuest = newQuest;
		m_optionCount = 0;

		// An earlier stall still waiting is dropped, so only this quest's text is queued.
		StopCoroutine( "StallForCascade" );
		StartCoroutine( "StallForCascade" );
	}

	/// <summary>
	/// Polls once per second until GetCascadeRate reports zero and at least one local character
	/// exists, then waits three more seconds before filling the panel.
	/// </summary>
	IEnumerator StallForCascade()
	{
		WaitForSeconds w1 = new WaitForSeconds(1.0f);
		while (NetworkManager.GetCascadeRate() > 0 ||  NetworkManager.staticManager.localCharacterList.Count == 0)
		{
			yield return w1;
		}

		yield return new WaitForSeconds(3);

		// auto choose first quest if it exists
		m_lines = new Queue<string>(GetCorrectQuestText(m_currentQuest));		
		// With minor quests, the last page lists them as options. Without any, the quest itself is
		// begun unless it is already the active one.
		if (m_currentQuest.minorQuests.Count > 0)			//will happen subsequent times
		{
			QueueMinorQuestNames();
		}	
		else if (m_currentQuest != QuestManager.staticReference.activeQuest)		//will igone if its thestart
		{
			QuestManager.staticReference.BeginQuest(m_currentQuest);
		}

		// The panel's mesh is visible only in story mode, but it boinks in either way.
		Utility.NullGuard<MeshRenderer>( this, ( mr )=>
		{
			mr.enabled = NetworkManager.staticManager.m_isStoryMode;
		});
		Utility.NullGuard<BoinkComponent>(this, (b)=>
		{
		   b.BoinkIn();
		});
		
		//show the button
		if (m_advanceIcon && NetworkManager.staticManager.m_isStoryMode)
		{
			Utility.NullGuard<BoinkComponent>( m_advanceIcon, ( b )=>
			{
				b.BoinkIn();
			});
		}
		
		// Outside story mode, Update sees this state on the next frame and goes straight to the
		// quest.
		m_state = state.eAdvanceable;
	}
	
	/// <summary>
	/// Builds one page that lists incomplete minor quests, each followed by a blank line, so slot
	/// positions line up with the prompt icons. With pShowOnlyIndex set, only that slot keeps its
	/// text. For example, with incomplete A, B and C and index 1, the result is "\n\nB\n\n\n\n".
	/// Each incomplete quest also adds one to m_optionCount.
	/// </summary>
	void QueueMinorQuestNames( int pShowOnlyIndex = -1 )
	{
		string s = string.Empty;
		int arrayIndex = 0;
		foreach(Quest q in m_currentQuest.minorQuests)
		{
			if( !QuestManager.IsQuestComplete(q))
			{
				if( pShowOnlyIndex < 0 || arrayIndex == pShowOnlyIndex )
				{
					s += q.m_optionText;
				}

				s += "\n\n";		// for numplayers
				m_optionCount++;
				arrayIndex++;
			}
		}
		m_lines.Enqueue(s);
	}
		
	/// <summary>
	/// With pages ["a", "b", options] and two options, the first press drops "a" and the second
	/// drops "b", which leaves only the options page, so the prompts appear at once. With no
	/// options, the early return means the last page needs one more press, which then calls
	/// ProceedToQuest.
	/// </summary>
	void AdvanceBuddyTextInternal()
	{
		if(m_lines.Count > 1)
		{
			if (m_advanceIcon)
			{
				Utility.NullGuard<BoinkComponent>( m_advanceIcon, (b)=>
				{
					b.ReBoink();	
				});
			}
			
			m_lines.Dequeue();
			if (m_optionCount == 0)
				return;
		}
		
		if(m_lines.Count == 1)
		{
			//change the advance-button to a special hint for the current quest...
			if(m_optionCount > 0)
			{
				if (m_advanceIcon)
				{
					Utility.NullGuard<BoinkComponent>( m_advanceIcon, ( b )=>
					{
						b.BoinkOut();
					});
				}
				for(int i = 0; i<m_optionCount; i++)
				{
					Utility.NullGuard<BoinkComponent>( m_optionPromptIcons[i], ( b )=>
					{
						b.BoinkIn();
					});
				}
				
				m_state = state.eWaitingForInput;
			}
			else
			{
				ProceedToQuest();
			}
		}
	}
	
	/// <summary>
	/// Empties the queue so OnGUI stops drawing, hides the panel, and queues ShowBackground for the
	/// camera's next pop-in callback while the teleport animation plays.
	/// </summary>
	void ProceedToQuest()
	{
		m_lines.Clear();
		Utility.NullGuard<BoinkComponent>(this, (b)=> {b.BoinkOut();});
		TrackingCamera.mainCamera.m_popInCallbacks += ShowBackground;
		// tell the prefabs we're trying to find to draw at this time
		TrackingCamera.m_popper = GameObject.Find("bg");
		
		//Swirl Camera to BG
		TrackingCamera.mainCamera.GetComponent<Animator>().SetTrigger("TriggerTeleport");
	}

	// Time to show the BG?
	public void ShowBackground() {
		// Unsubscribes itself so it runs once for each registration.
		TrackingCamera.mainCamera.m_popInCallbacks -= ShowBackground;
		List<SpriteRenderer> starSprites = new List<SpriteRenderer>(GameObject.Find("starfield").GetComponentsInChildren<SpriteRenderer>());
		starSprites.ForEach(sr => {sr.enabled = false;});
		TrackingCamera.mainCamera.HackBackToStart();
		GameObject.Find("bg").GetComponent<SpriteRenderer>().enabled = true;
		GameObject.Find("WhooshMarks").GetComponent<ParticleSystem>().emissionRate = 0;
		MasterControlsHint.SetAvailable(true);
		QuestAbandoner.Allow();
		
		// The progress tracker follows only the quest's first required event and its count. The
		// label comes from the matching override prefab or a localized enemy name, and "Enemy" is
		// used otherwise.
		QuestProgressTextSource qpts = GameObject.FindObjectOfType<QuestProgressTextSource>();
		if(qpts && QuestManager.staticReference.activeQuest)
		{
			Quest quest = QuestManager.staticReference.activeQuest;
			string nameIfNeeded = "Enemy";
			if(quest.requiredEvents[0] == QuestManager.eQuestEvent.FoundRiduclousTreasure)
				nameIfNeeded = quest.ridiculousTreasureOverridePrefabs[0].GetComponent<QuestEventSender>().m_displayName;
			if(quest.requiredEvents[0] == QuestManager.eQuestEvent.SmashedDestructible)
				nameIfNeeded = quest.destructibleOverridePrefabs[0].GetComponent<DestructibleComponent>().m_displayName;
			if(quest.requiredEvents[0] == QuestManager.eQuestEvent.EliteKilled)
				nameIfNeeded = LocalizableText.GetLocalizedText("enemy_eliteName");
			if(quest.requiredEvents[0] == QuestManager.eQuestEvent.EnemyKilled)
				nameIfNeeded = LocalizableText.GetLocalizedText("enemy_regularName");
			
			qpts.Init(quest.requiredEventsQty[0], nameIfNeeded, quest.requiredEvents[0]);
		}
		else if(qpts)
		{
			// With no active quest, it uses a fixed objective of four GunFired events.
			qpts.Init(4,LocalizableText.GetLocalizedText("adventure_objective"), QuestManager.eQuestEvent.GunFired);
		}
		
		GunbuckCounterTextSource gcts = GameObject.FindObjectOfType<GunbuckCounterTextSource>();
		if(gcts)
		{
			gcts.BoinkIn();
		}
	}
	
	/// <summary>
	/// Uses the instance registered by Init.
	/// </summary>
	public static void QueueHideBackground()
	{
		TrackingCamera.mainCamera.m_popInCallbacks += s_instance.HideBackground;
	}
	/// <summary>
	/// Reverses ShowBackground: stars back on, background off, particles back at rate 10 and the
	/// hint off. It also respawns players, crafts a gun on each crafting UI and starts clearing
	/// loot.
	/// </summary>
	public void HideBackground() {
		TrackingCamera.mainCamera.m_popInCallbacks -= HideBackground;
		TrackingCamera.mainCamera.GetComponent<Camera>().backgroundColor = Color.white;
		List<SpriteRenderer> starSprites = new List<SpriteRenderer>(GameObject.Find("starfield").GetComponentsInChildren<SpriteRenderer>());
		starSprites.ForEach (sr => {sr.enabled = true;});
		GameObject.Find("bg").GetComponent<SpriteRenderer>().enabled = false;
		GameObject.Find("WhooshMarks").GetComponent<ParticleSystem>().emissionRate = 10;
		MasterControlsHint.SetAvailable(false);
		NetworkManager.staticManager.RespawnAll();
		
		QuestProgressTextSource qpts = GameObject.FindObjectOfType<QuestProgressTextSource>();
		if(qpts)
		{
			qpts.Clear();
		}
		GunbuckCounterTextSource gcts = GameObject.FindObjectOfType<GunbuckCounterTextSource>();
		if(gcts)
		{
			gcts.BoinkOut();
		}

		foreach (UICrafting crafter in UICrafting.sCraftingUiCollection.Values)
		{
			crafter.CraftGun();
		}
		
		//clear loot
		StartCoroutine(Loot.DestroyLoot());
	}
	
	//splits the text up as necessary
	string[] GetCorrectQuestText(Quest q)
	{
		//Shows the completed text if any minor quest is complete, otherwise the starting text.
		
		if (q == null)
		{
			Debug.LogError("quest was null, this is bad");
			return "why is quest null?".Split('\n');
		}
		if (q.minorQuests != null)
		{
			foreach(Quest minorQuest in q.minorQuests)
			{
				if(QuestManager.IsQuestComplete(minorQuest))
				{
					// Splitting on '\n' makes each line of the quest text its own page in m_lines.
					return Quest.GetTextBasedOnChoices( q, true).Split( '\n' );
				}
			}
		}
		return Quest.GetTextBasedOnChoices( q, false).Split( '\n' );
	}
}
