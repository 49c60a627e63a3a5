/*
 * Each time this camera renders, the camera in mSlave is made to render once as well.
 */
using UnityEngine;

public class SlaveCamera : MonoBehaviour {
    public Camera mSlave;

    void Start()
    {

    }

    void Update()
    {

    }

    void OnRenderImage(RenderTexture sourceTexture, RenderTexture destTexture)
    {
        mSlave.Render();
    }
}
