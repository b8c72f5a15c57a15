/*
 * Pulses the renderer's emission between white and black each frame, and feeds the same colour to
 * dynamic global illumination.
 */
using UnityEngine;

public class EmissiveOscillator : MonoBehaviour
{
    private MeshRenderer emissiveRender;
    private Material emissiveMaterial;

    void Start()
    {
        emissiveRender = GetComponent<MeshRenderer>();
        emissiveMaterial = emissiveRender.material;
    }

    void Update()
    {
        // Sin(t·π) repeats every two seconds, and the 0.5 scale and offset map it to 0..1. For
        // example, at t = 0.5 s the value is 1, which gives black.
        Color emissiveColor = Color.Lerp(Color.white, Color.black, Mathf.Sin(Time.time * Mathf.PI) * 0.5f + 0.5f);
        emissiveMaterial.SetColor("_Emission", emissiveColor);
        DynamicGI.SetEmissive(emissiveRender, emissiveColor);
    }
}
