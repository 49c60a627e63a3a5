using System.Collections.Generic;
using UnityEngine;

public class CamoflaugeComponent : MonoBehaviour 
{
    public int m_camoMaterialIndex;

    protected Material m_duplicateMat;
    
    protected Material m_originalMat;

    protected Renderer m_renderer;

    protected List<Material> m_materialsList;
    
    public Renderer SafeRenderer
    {
        get 
        { 
            if (m_renderer == null) 
            { 
                m_renderer = GetComponent<Renderer>(); 
            } 
                return m_renderer; 
            }   
    }

    public List<Material> SafeMaterialList
    {
        get 
        {
            if (m_materialsList == null)
            {
                InitMaterialList();
            }
            return m_materialsList; 
        }
    }

    public void ApplyCamo(WearableCamo pWearable)
    {
        if (pWearable == null)
        {
            Debug.LogWarning("attempt to apply null wearable");
            return;
        }
        if (pWearable.applyColor)
        {
            SetCamo(pWearable.camoMat, pWearable.camoColor);
        }
        if (pWearable.applyMaterialColor)
        {
            SetCamo(pWearable.camoMat);
        }
    }

    /// <summary>
    /// Changes the camo material of the component
    /// </summary>
    /// <param name="newCamo">The material to set to the component's material slot</param>
    public void SetCamo(Material newCamo)
    {
        SetCamo(newCamo, newCamo.color);
    }

    /// <summary>
    /// Changes the camo material of the component and sets the color applied to it
    /// </summary>
    /// <param name="newColor">The color to apply to the camo material</param>
    public void SetCamo(Material newCamo, Color newColor)
    {
        if(SafeRenderer == null || SafeMaterialList == null)
        {
            return;
        }
        // A new copy on every call, so changing the colour never alters the shared asset passed
        // in; the previous copy is hidden and never saved, so it is destroyed here.
        if (m_duplicateMat) Destroy(m_duplicateMat);
        m_duplicateMat = new Material(newCamo);
        m_duplicateMat.color = newColor;
        m_duplicateMat.hideFlags = HideFlags.HideAndDontSave; //hides it from the inspector, and prevents it from being saved with the camera or scene
        
        // Index must be within the renderer's material count or this throws.
        SafeMaterialList[m_camoMaterialIndex] = m_duplicateMat;
        // Renderer.materials returns a copy, so the whole array must be assigned back for the
        // change to show.
        SafeRenderer.materials = SafeMaterialList.ToArray();
    }

    public void SetColor(Color newColor)
    {
        // Only affects the hidden copy; does nothing before any copy exists.
        if (m_duplicateMat == null)
        {
            return;
        }
        m_duplicateMat.color = newColor;
    }

    private void Start()
    {
        InitMaterialList();
    }

    private void InitMaterialList()
    {
        // Runs once whether triggered by Start or by the first SafeMaterialList access.
        if(m_materialsList != null)
        {
            return;
        }
        m_materialsList = new List<Material>();
        m_materialsList.AddRange(SafeRenderer.materials);
        // Keeps the material originally in the camo slot; the renderer shows a hidden copy of it
        // from here on.
        m_originalMat = m_materialsList[m_camoMaterialIndex];
        m_duplicateMat = new Material(m_originalMat);
        m_duplicateMat.hideFlags = HideFlags.HideAndDontSave; //hides it from the inspector, and prevents it from being saved with the camera or scene
        m_materialsList[m_camoMaterialIndex] = m_duplicateMat;
        SafeRenderer.materials = m_materialsList.ToArray();
    }

    private void OnDestroy()
    {
        SafeMaterialList[m_camoMaterialIndex] = m_originalMat;
        SafeRenderer.materials = SafeMaterialList.ToArray();
        Destroy(m_duplicateMat);
    }
}
