/*
 * Pairs a display name with a texture, serializable for editing in the Inspector.
 */
using UnityEngine;

[System.Serializable]
public struct Icon {
    public string name;
    public Texture2D texture;
}
