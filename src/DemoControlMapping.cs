/*
 * Shows this sprite only while the game-status UI scene is hidden, checking every frame and
 * writing enabled only when it differs.
 */
using UnityEngine;

/// <summary>
/// Demo control mapping.
/// </summary>
public class DemoControlMapping : MonoBehaviour
{
	private SpriteRenderer sr;

	private void Start()
	{
		sr = GetComponent<SpriteRenderer>();
	}

    private void Update()
    {
        if (UIGameStatus.staticReference.attachedUIScene.isHidden && !sr.enabled)
            sr.enabled = true;
        else if (!UIGameStatus.staticReference.attachedUIScene.isHidden && sr.enabled)
            sr.enabled = false;
    }
}
