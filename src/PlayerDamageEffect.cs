using UnityEngine;

/// <summary>
/// Plays wavy distortion effect on player damage.
/// To use, attach this script to the Camera with the player.
/// </summary>
[ExecuteInEditMode]
public class PlayerDamageEffect : MonoBehaviour {
    [HideInInspector]
    public Shader PDShader;
	[System.NonSerialized]
	private Material PDMaterial;

	/// <summary>
	/// Higher value, stronger effect.
	/// </summary>
	[Range(0.0f, 1.0f)]
	public float DamageAmount;

	/// <summary>
	/// Higher = stronger distortion.
	/// </summary>
	[Range(0.0f, 0.5f)]
	public float Magnitude;

    /// <summary>
    /// Which tint the picture should have when low health.
    /// </summary>
    public Color DamageTint = Color.white;

	/// <summary>
	/// Higher number = more distortion waves.
	/// </summary>
	[Range(0.0f, 5.0f)]
	public float Frequency = 1f;

	void OnRenderImage(RenderTexture source, RenderTexture destination) {
		// Created on first render. The hide flags keep it out of the hierarchy and out of saved
		// scenes, which matters because this also runs in edit mode.
		if (PDMaterial == null) {
			PDMaterial = new Material(PDShader);
			PDMaterial.hideFlags = HideFlags.HideAndDontSave;
		}

		// DamageAmount scales the distortion, so there is none at 0 damage.
		PDMaterial.SetFloat("_Magnitude", Magnitude * DamageAmount);

		// interpolate between normal picture and tinted one based on damage amount
		Color tint = Color.Lerp(Color.white, DamageTint, DamageAmount);
		PDMaterial.SetColor("_Tint", tint);
		PDMaterial.SetFloat("_Speed", Frequency);

		Graphics.Blit(source, destination, PDMaterial);
	}

	// A HideAndDontSave material is never unloaded with the scene, so it is destroyed here.
	void OnDisable() {
		if (PDMaterial != null) {
			DestroyImmediate(PDMaterial);
		}
	}
}
