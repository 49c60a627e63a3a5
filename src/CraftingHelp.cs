/*
 * Shows m_helpRoot while any child UICrafting reports IsShowing and hides it when none do,
 * checking each physics step.
 */
using UnityEngine;

public class CraftingHelp : MonoBehaviour
{
    public GameObject m_helpRoot;

    /// <summary>
    /// Starts true, so the first step with nothing showing deactivates the root.
    /// </summary>
    bool m_isVisible = true;
    UICrafting[] m_elements;

    void Start()
    {
        m_elements = GetComponentsInChildren<UICrafting>();
    }

    void FixedUpdate()
    {
        if (m_elements != null && m_helpRoot != null)
        {
            int count = 0;
            foreach (var element in m_elements)
            {
                if (element.IsShowing) ++count;
                // While hidden, the first showing element turns the root on and ends the scan.
                if (!m_isVisible && count > 0)
                {
                    m_isVisible = true;
                    m_helpRoot.SetActive(true);
                    break;
                }
            }
            if (m_isVisible && count == 0)
            {
                m_isVisible = false;
                m_helpRoot.SetActive(false);
            }
        }
    }
}
