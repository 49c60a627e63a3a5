/*
 * Static Show and Hide forward to the BoinkComponent of the instance that most recently ran Start.
 * Until some instance has stored itself and its BoinkComponent, both calls do nothing.
 */
using UnityEngine;

[RequireComponent(typeof(BoinkComponent))]
public class LoadingIndicator : MonoBehaviour {

    private static LoadingIndicator sInstance;

    private BoinkComponent boink;
    private bool isEnabled = false;

    public static void Show()
    {
        // Unity's bool check on objects treats a destroyed instance or a missing component as
        // false, so calls made before Start or after destruction are skipped.
        if (sInstance && sInstance.boink)
        {
            sInstance.boink.BoinkIn();
        }
    }

    public static void Hide()
    {
        if (sInstance && sInstance.boink)
        {
            sInstance.boink.BoinkOut();
        }
    }

	// Use this for initialization
	void Start () {
        sInstance = this;
        this.boink = GetComponent<BoinkComponent>();
	}
	
	// Update is called once per frame
	void Update () {
	    
	}

    public void SetVisible(bool flag)
    {

    }
}
