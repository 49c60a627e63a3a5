using UnityEngine;

/// <summary>
/// One local player's row of the heads-up display: where the row and its alert box sit, whose row it
/// is, and the timed alert text that UIGameStatus shows in it.
/// </summary>
public class PlayerPanel {
	public Rect extents;
	public Rect alertTextExtents;
	public Character target;

	// An empty alert shows nothing; a set one shows until alertTimer passes alertDuration seconds.
	public string alertText = string.Empty;
	public float alertTimer;
	public float alertDuration = 3.0f;

	public bool DEPRECATED_ignoreQuestUpdates;
	// Set while the row is shorter than before, e.g. while the quest UI takes half the screen.
	public bool usingCompactView;
}
