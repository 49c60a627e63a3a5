using UnityEngine;

public class QuestStatus : MonoBehaviour {
	public float notificationDuration;
	public Sprite newQuestSprite;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// Shows the new-quest sprite, then clears it after notificationDuration seconds.
	/// </summary>
	public void NotifyQuestStarted()
	{
		gameObject.GetComponent<SpriteRenderer>().sprite = newQuestSprite;
		Invoke("HideNotification", notificationDuration);
	}

	public void HideNotification()
	{
		gameObject.GetComponent<SpriteRenderer>().sprite = null;
	}
}
