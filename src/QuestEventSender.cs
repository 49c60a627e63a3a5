/*
 * Broadcasts one quest event, at most once per instance. It fires when frobbed, when long-frobbed,
 * or, with PlayerTouched, when a Character's collider enters its trigger. After sending it can
 * warp out, disabling frobbing for local characters and then playing a warp-out effect or a
 * boink-out.
 */
using UnityEngine;

public class QuestEventSender : Frobject 
{
	public enum eSendCondition
	{
		PlayerTouched,
		Frobbed,
	}
	
	public bool warpOutWhenTriggered;

	public eSendCondition sendCondition;
	public QuestManager.eQuestEvent eventToSend;
	
	private bool messageSent = false;
	
	public LocalizableText m_displayName;

	public override void DoFrobbedAction(GameObject frobbedBy)
    {
        SendMessage();
    }

	public override void DoLongFrobbedAction(GameObject frobbedBy)
	{
		SendMessage();
	}

	public void OnTriggerEnter2D( Collider2D other )
	{
		Character character = Utility.GetProgenitor(other.transform).GetComponentInChildren<Character>();
		
		// Base trigger handling runs for every collider before the Character check.
		base.OnTriggerEnter2D(other);

		if (!character)
		{
			// no character, we have no business being here, the base will handle it all
			return;
		}
		
		if ( sendCondition == eSendCondition.PlayerTouched )
		{
			SendMessage();
		}
	}

	private void SendMessage()
	{	
		// The flag makes repeated frobs or touches do nothing after the first send.
		if (!messageSent)
        {
			messageSent = true;
			
			QuestManager.BroadcastQuestEvent(eventToSend);
			
			if (warpOutWhenTriggered)
			{
				WarpOut();
			}
		}
	}
	
	private void WarpOut()
	{
		foreach (Character thisCharacter in NetworkManager.staticManager.localCharacterList)
		{
			thisCharacter.DisallowFrob(this);
		}
		
		WarpInComponent warper = GetComponentInChildren<WarpInComponent>();
		if (warper)
		{
			// first turn off all the renderers
			SpriteRenderer[] renderers = GetComponentsInChildren<SpriteRenderer>();
			foreach (SpriteRenderer renderer in renderers)
			{
				// The warper's own renderer stays on so its effect remains visible.
				if (renderer.gameObject == warper.gameObject)
					continue; // but not the warper...
				renderer.enabled = false;
			}
			StartCoroutine(warper.BeginWarp(WarpInComponent.eWarpType.warpOut));
		}
		else
		{
			BoinkComponent boinkComp = GetComponent<BoinkComponent>();
			if (!boinkComp)
				return;
			
			boinkComp.BoinkOut();
		}
	}
}
