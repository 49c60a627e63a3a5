/*
 * Keeps a SimpleUiText showing the saved gunbucks value, formatted by
 * Utility.GetMegaNumbersString, and shows or hides it together with a BoinkComponent.
 */
using UnityEngine;

public class GunbuckCounterTextSource : MonoBehaviour
{
    public BoinkComponent m_boinker;
    public SimpleUiText m_uiText;

    public void Start() {
        // Start overwrites any references set in the inspector with the components on this object.
        m_boinker = GetComponent<BoinkComponent>();
        m_uiText = GetComponent<SimpleUiText>();

        m_uiText.Show(false);
    }

    public void Update() {
        if (!m_uiText) return;
        m_uiText.m_unlocalizedString = Utility.GetMegaNumbersString(SaveGame.sInstance.m_saveData["gunbucks"].AsFloat);
    }

    public void BoinkIn() {
        m_uiText.Show(true);
        m_boinker.BoinkIn();
    }

    public void BoinkOut() {
        m_uiText.Show(false);
        m_boinker.BoinkOut();
    }
}
