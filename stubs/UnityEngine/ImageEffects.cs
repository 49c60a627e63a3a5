// Stand-in of the Unity standard assets (plain, written from the callers in src/): the one image effect
// the scripts use. It stores its settings and draws nothing.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
	public class VignetteAndChromaticAberration : MonoBehaviour
	{
		public float intensity = 0.375f;
	}
}
