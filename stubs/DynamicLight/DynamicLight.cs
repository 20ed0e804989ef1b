// Stands in for the DynamicLight 2D light asset: values only; GetCollidersOnScene gathers the colliders on its Layer.
using System.Collections.Generic;
using UnityEngine;

public class DynamicLight : MonoBehaviour
{
    public LayerMask Layer;
    public Color LightColor = Color.white;
    public List<Collider2D> colliders = new List<Collider2D>();

    public void GetCollidersOnScene()
    {
        colliders.Clear();
        foreach (Collider2D c in FindObjectsOfType(typeof(Collider2D)))
            if ((Layer.value & (1 << c.gameObject.layer)) != 0) colliders.Add(c);
    }
}
