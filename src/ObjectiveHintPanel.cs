/*
 * Shows the active quest's objective progress in an on-screen box that pops in and out with the
 * text. Start fits a message box to a child WorldSpaceExtents and hides it. OnGUI rebuilds the
 * text on every call and draws it inside the box's text bounds.
 */
using UnityEngine;
using System.Text;

public class ObjectiveHintPanel : MonoBehaviour {
	
	WorldSpaceExtents textExtents;
	Rect textRect;
	string objectiveText = string.Empty;
	AdjustableBoxBorder UIBox;
	BoinkComponent UiBoxBoink;

	// Use this for initialization
	void Start () {
		textExtents = GetComponentInChildren<WorldSpaceExtents>();

		// Without WorldSpaceExtents the panel deactivates itself and stops, and no box is created.
		if (textExtents) {
			textRect = textExtents.extentsAsScreenSpace();
		} else {
			Debug.LogWarning("WARNING: " + this.name + " requires a child object with a WorldSpaceExents component to function. It does not have one, so it is being disabled.");
			this.gameObject.SetActive(false);
			return;
		}

		GameObject uiPrefab = WorldUIElementManager.staticReference.messageBoxPrefab;
		UIBox = ((GameObject)Instantiate(uiPrefab)).GetComponent<AdjustableBoxBorder>();
		UIBox.TransformToWorld(textRect);
		UiBoxBoink = UIBox.GetComponent<BoinkComponent>();
		UiBoxBoink.SetInitialScale(UIBox.transform.localScale);
		// textRect is replaced by the box's own text bounds once the box has been fitted to the
		// extents, so the text draws inside the border.
		textRect = UIBox.GetTextBounds();
		UiBoxBoink.BoinkOut(true);	
	}

	string GetObjectivesText() {
		Quest q = QuestManager.staticReference.activeQuest;
		if (!q) {
			return string.Empty;
		}
		StringBuilder builder = new StringBuilder();
		
		for (int i = 0; i < q.requiredEvents.Count; ++i) {
			builder.Append(q.requiredEvents[i].ToString());
			builder.Append(": ");
			// Shows completed out of required for each event: the required quantity minus the
			// remaining count. For example, 5 required with 2 remaining gives "3/5".
			builder.Append(q.requiredEventsQty[i] - QuestManager.staticReference.GetQuestEventsRemaining(q.requiredEvents[i]));
			builder.Append("/");
			builder.Append(q.requiredEventsQty[i]);
			builder.Append("\n");
		}
		return builder.ToString();
	}

	void OnDisable() {
		// OnEnable and OnDisable check UiBoxBoink because they can run before Start has created
		// it.
		if (UiBoxBoink) {
			UiBoxBoink.BoinkOut(false);
		}
	}

	void OnEnable() {
		if (UiBoxBoink)	{
			UiBoxBoink.BoinkIn();
		}
	}

	void OnGUI() {
		string currentText = GetObjectivesText();

		// Pops the box in when text appears and out when it empties. objectiveText starts empty, as
		// the box starts hidden, so a first non-empty text pops it in.
		if (objectiveText != currentText) {
			if (objectiveText == string.Empty) {
				UiBoxBoink.BoinkIn();
			}

			if (currentText == string.Empty) {
				UiBoxBoink.BoinkOut();
			}
		}
		objectiveText = currentText;

		GUI.Label(textRect, objectiveText, UIGameStatus.activeBodyTextSkin);
	}
}
