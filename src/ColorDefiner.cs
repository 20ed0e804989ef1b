/*
 * Serializable bundle of camera, player and three extra colors plus a glow flag.
 */
using UnityEngine;



[System.Serializable]



public class ColorDefiner  {



    public Color CamColor;

    public Color CamColor_Fake;

    public Color PlayerColor;

    public Color Z1, Z2,Z3;

    public bool GlowInThis; 

}
