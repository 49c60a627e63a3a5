/*
 * Moves this orthographic camera's position and size toward another camera's over a set time, and
 * can move it back to the view it had before. LerpTo turns off a TrackingCamera on the same object
 * if there is one, saves the current view in m_from, and runs the Lerp coroutine. UnLerp runs Lerp
 * back to m_from and turns tracking back on when it finishes. LerpCompleteCallback runs at the end
 * of every lerp.
 */
using UnityEngine;
using System.Collections;

public class CameraLerper : MonoBehaviour
{

    private struct CameraData
    {
        public Vector3 m_position;
        public float m_size;  
    }

    private CameraData m_from;

    public System.Action LerpCompleteCallback;

    public void Start()
    {
        // The view LerpTo starts from, and the target of UnLerp; each LerpTo takes the current one.
        m_from.m_position = transform.position;
        m_from.m_size = GetComponent<Camera>().orthographicSize;       
    }


    public void LerpTo(Camera pDestination, float pDuration)
    {
        TrackingCamera cameraScript = GetComponent<TrackingCamera>();
        if(cameraScript != null)
        {
            cameraScript.enabled = false;
        }

        CameraData to;
        to.m_position = pDestination.transform.position;
        to.m_size = pDestination.orthographicSize;
        // Each LerpTo overwrites the saved view, so UnLerp returns to the view from just before
        // the latest LerpTo.
        m_from.m_position = transform.position;
        m_from.m_size = GetComponent<Camera>().orthographicSize;
        StartCoroutine(Lerp(m_from, to, pDuration));
    }

    IEnumerator Lerp(CameraData pSource, CameraData pDestination, float pDuration)
    {
        float timeElapsed = 0.0f;
        Camera fromCam = GetComponent<Camera>();
        
        // If pDuration is zero or less, the loop never runs and the camera jumps straight to the
        // destination.
        while(timeElapsed < pDuration)
        {
            float ratio = timeElapsed / pDuration;
            transform.position = Vector3.Lerp(pSource.m_position, pDestination.m_position, ratio);
            fromCam.orthographicSize = Mathf.Lerp(pSource.m_size, pDestination.m_size, ratio);
            yield return new WaitForEndOfFrame();
            // Time is added after the yield, so the first frame uses ratio 0. For example, a
            // duration of 1 with a deltaTime of 0.25 gives ratios 0, 0.25, 0.5 and 0.75, then the
            // exact end values are set.
            timeElapsed += Time.deltaTime;
        }
        transform.position = pDestination.m_position;
        fromCam.orthographicSize = pDestination.m_size;

        if(LerpCompleteCallback != null)
        {
            LerpCompleteCallback();
        }
    }


    public void UnLerp(float pTime)
    {
        CameraData to;
        to.m_position = transform.position;
        to.m_size = GetComponent<Camera>().orthographicSize;
        // RestoreTrackingCam removes itself from the callback once it has run.
        LerpCompleteCallback += RestoreTrackingCam;
        StartCoroutine(Lerp(to, m_from, pTime));
    }


    void RestoreTrackingCam()
    {
        TrackingCamera cameraScript = GetComponent<TrackingCamera>();
        if (cameraScript != null)
        {
            cameraScript.enabled = true;
        }
        LerpCompleteCallback -= RestoreTrackingCam;
    }

}
