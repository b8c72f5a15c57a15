/*
 * Applies a two-pass distortion image effect to camera output, also in edit mode and the Scene
 * view. Each frame it creates the material if needed and pushes the tuning fields and time-scaled
 * phases to the shader. It then renders pass 0 into a temporary texture, and pass 1 into the
 * destination with the original frame bound as _SourceTex.
 */
using UnityEngine;

[ExecuteInEditMode]
[ImageEffectAllowedInSceneView]
public class StaticDistortion : MonoBehaviour {
    // Public Variables
    //#################################################
    [Range(0.0001f, 1f)]
    public float Radius = 5f;

    [Range(0f, 1f)]
    public float Displacement = 0.01f;

    [Range(0f, 4f)]
    public float Threshold = 1f;
    public float VerticalJumpAmount = 1f;
    public float VerticalJumpTime = 1f;
    public float HorizontalShake = 10f;
    public float ColorDriftAmount = 1f;
    public float ColorDriftTime = 1f;

    //#################################################

    // Private Variables
    //#################################################
    public Shader StaticDistortionShader;

    [System.NonSerialized]
    Material staticDistortion;

    readonly RenderTexture[] textures = new RenderTexture[2];
    //#################################################

    // Registered Object Functions
    //#################################################
    void OnRenderImage(RenderTexture source, RenderTexture destination) {

        // Load shader/material if it's not defined yet
        if (staticDistortion == null) {
            // Any shader assigned in the Inspector is replaced by this name lookup.
            StaticDistortionShader = Shader.Find("Hidden/StaticDistortion");
            staticDistortion = new Material(StaticDistortionShader) {
                hideFlags = HideFlags.HideAndDontSave
            };
        }

        staticDistortion.SetFloat("_Distance", Radius);
        staticDistortion.SetVector("_ScanLineJitter", new Vector2(Displacement, Threshold));
        // The second component grows with time: with VerticalJumpTime 2 it is 6 at three seconds,
        // so the shader sees a moving phase.
        staticDistortion.SetVector("_VerticalJump", new Vector2(VerticalJumpAmount, Time.time * VerticalJumpTime));
        staticDistortion.SetFloat("_HorizontalShake", HorizontalShake);
        staticDistortion.SetVector("_ColorDrift", new Vector2(ColorDriftAmount, Time.time * ColorDriftTime));

        // The temporary texture matches the source size and is released at the end of this call,
        // so no texture is held between frames.
        RenderTexture tempTexture = RenderTexture.GetTemporary(source.width, source.height);
        textures[0] = tempTexture;

        Graphics.Blit(source, tempTexture, staticDistortion, 0);

        // Apply to the source
        staticDistortion.SetTexture("_SourceTex", source);
        Graphics.Blit(tempTexture, destination, staticDistortion, 1);

        RenderTexture.ReleaseTemporary(tempTexture);
    }

    // A HideAndDontSave material is never unloaded with the scene, so it is destroyed here.
    void OnDisable() {
        if (staticDistortion != null) {
            DestroyImmediate(staticDistortion);
        }
    }
    //#################################################
}
