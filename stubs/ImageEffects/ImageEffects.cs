// Stands in for Unity's Standard Assets image effects: enabled flags and values, no rendering.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class VignetteAndChromaticAberration : MonoBehaviour { public float intensity; }
    public class Vortex : MonoBehaviour { }
    public class Grayscale : MonoBehaviour { }
    public class MotionBlur : MonoBehaviour { }
}
