using UnityEngine;

public class TransformOnlyShaderHandler : MonoBehaviour {
    public float rotateSpeed = 30;

    /// <summary>
    /// This shifts the pivot from the quad's corner to its centre before the rotation is applied.
    /// </summary>
    public Vector3 offset = new Vector3(-.5f, -.5f, 0); //default corrects for quad anchor, but since we rotate right we need to seek top right

    void Start() {
    }

    //Rotations
    public void _Update() {
        Quaternion quat = Quaternion.Euler(0, 0, Time.time * rotateSpeed);

        //statically build matrix and send to shader, it handles it with minimal work
        Matrix4x4 spRotation = Matrix4x4.TRS(Vector3.zero, quat, Vector3.one);

        //send quat with spot stuff
        base.GetComponent<Renderer>().material.SetMatrix("_TextureRotation", spRotation);
    }

    //Translations
    public void Update() {
        //we're currently only using z rotation, but just in case we aren't..
        //in theory the offset stuff could reliably be removed from all of these, but it's for non-undesireable precision errors
        Matrix4x4 spRotation = Matrix4x4.TRS(Vector3.zero, Quaternion.Euler(0, 0, 180 + transform.rotation.eulerAngles.z), Vector3.one);
        Matrix4x4 spOffset = Matrix4x4.TRS(offset, Quaternion.identity, Vector3.one);
        spRotation *= spOffset;

        //send quat with spot stuff
        base.GetComponent<Renderer>().material.SetMatrix("_TextureRotation", spRotation);
    }
}
