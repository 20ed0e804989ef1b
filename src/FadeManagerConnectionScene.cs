using UnityEngine;

public class FadeManagerConnectionScene : MonoBehaviour
{
    void Awake()
    {
        GameObject.Find("Fader").GetComponent<Animator>().SetBool("ManualFade", false);
    }
}
