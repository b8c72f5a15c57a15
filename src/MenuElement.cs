/*
 * Holds one ElementType value for this GameObject, chosen in the Inspector.
 */
using UnityEngine;

public class MenuElement : MonoBehaviour
{
    public enum ElementType { Main, Pause, Options, Gameplay, Graphics, Audio, Controls, Save, YesNo }
    public ElementType type;
}
