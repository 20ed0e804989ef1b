using UnityEngine;

public class GetCollidersOnScene_Script : MonoBehaviour
{
    public DynamicLight dl;
    public bool Auto_Refresh;

    void Update () {
        if (Auto_Refresh)
        {
            dl.GetCollidersOnScene();
        }
    }
}
