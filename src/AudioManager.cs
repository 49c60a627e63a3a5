/*
 * Plays context music through one child AudioSource and fades between music states. SetMusicState
 * records the requested state, then either starts it at once or starts a countdown that Update
 * uses to ramp the volume down. When the countdown ends, Update stops the source, and
 * InternalSetMusicState starts the coroutine named after the pending state. m_playingState holds
 * that coroutine's name, or is empty when nothing is playing.
 */
using UnityEngine;
using System.Collections;

public class AudioManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance's Start; later instances leave it unchanged.
    /// </summary>
    public static AudioManager sInstance;

    public enum eMusicState
    {
        None,
        TitleScreen,
        NiceEnding,
        MeanEnding
    }
    
    enum eSettingMask
    {
        None = 0x00,
        SFX = 0x02,
        Music = 0x04,
    }
	
    eMusicState m_musicState;
    string m_playingState = string.Empty;
    float m_fadeCounter;
    eMusicState m_pendingState;

    static string sContextAudioName = "ContextMusic";
    static float sHackedVolume = 0.08f;

	AudioSource m_stateSource;
	public AudioClip m_fanfare;
	public AudioClip m_titleMusic;
	public AudioClip m_niceEndingMusic;
	public AudioClip m_meanEndingMusic;
	
	public float m_fadeDuration = 0.25f;
	
    /// <summary>
    /// Applies pValue to every AudioSource under sInstance, so sInstance must be set before this is
    /// called.
    /// </summary>
    static void SetVolume(eSettingMask pSettingMask, float pValue) {
        AudioSource [] sources = sInstance.GetComponentsInChildren<AudioSource>();
        foreach (var source in sources) {
            source.volume = pValue;
        }
    }
	
	void Start() {
		if(sInstance==null)
		{
			sInstance = this;
		}
          SetVolume(eSettingMask.None, sHackedVolume);
		m_stateSource = transform.FindChild(sContextAudioName).GetComponent<AudioSource>();
	}
    void Update()
    {
        if (m_fadeCounter > 0f) {
            m_fadeCounter -= Time.deltaTime;
            // percentComplete falls from 1 to 0 as the counter runs out, so the volume ramps down:
            // with a 0.25 duration and 0.1 s elapsed, 0.15 / 0.25 = 0.6 gives 0.048.
            float percentComplete = m_fadeCounter / m_fadeDuration;
            m_stateSource.volume = Mathf.Lerp(0f, sHackedVolume, percentComplete);
            // When the ramp ends, the old track is stopped and its name cleared before the pending
            // state starts.
            if (m_fadeCounter <= 0f) {
                m_stateSource.loop = false;
		        m_playingState = string.Empty;
                m_stateSource.Stop();
                InternalSetMusicState();
            }
        }
    }

    private void InternalSetMusicState() {
        //switch on the new state:
        switch (m_pendingState) {
            case eMusicState.TitleScreen:
                m_playingState = "TitleMusic";
                break;
            case eMusicState.NiceEnding:
                m_playingState = "NiceEndingMusic";
                break;
            case eMusicState.MeanEnding:
                m_playingState = "MeanEndingMusic";
                break;
            default:
		        m_playingState = string.Empty;
                break;
        }

		
        if (m_playingState != string.Empty) {
            m_stateSource.volume = sHackedVolume;
            // Starts the coroutine by its method name, so the strings above must match TitleMusic,
            // NiceEndingMusic or MeanEndingMusic exactly.
            StartCoroutine(m_playingState);
        }

	}

	public void SetMusicState(eMusicState pMusicState) {
        m_pendingState = pMusicState;
        // start fading if something is currently playing
        if (m_playingState != string.Empty) {
            // A call during a fade replaces the pending state and restarts the countdown at full
            // duration.
            m_fadeCounter = m_fadeDuration;
        }
        else { // set the new state immediately
            InternalSetMusicState();
        }
	}
	
    IEnumerator TitleMusic()
    {
	    WaitForEndOfFrame frameWait = new WaitForEndOfFrame();
	    m_stateSource.PlayOneShot(m_fanfare);
	    while(m_stateSource.isPlaying)
	    {
		    yield return frameWait;
		    
	    }
	    // After the fanfare, the loop starts only if m_playingState still names this coroutine,
	    // because a fade in the meantime clears or replaces it.
	    if(m_playingState =="TitleMusic")
	    {
		    m_stateSource.clip = m_titleMusic;
		    m_stateSource.loop = true;
		    m_stateSource.Play();
	    }
        yield return 1;
    }

    IEnumerator NiceEndingMusic()
    {
	    m_stateSource.clip = m_niceEndingMusic;
	    m_stateSource.Play();
        yield return 1;
    }
    IEnumerator MeanEndingMusic()
    {
        m_stateSource.clip = m_meanEndingMusic;
        m_stateSource.Play();
        yield return 1;
    }
}
