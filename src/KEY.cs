/*
 * Bit flags naming input actions; each member is its own bit, so several combine into one int with
 * bitwise OR.
 */
using UnityEngine;

[System.Flags]
public enum KEY : int {
    NONE            = 0,
    CROUCH          = 0b_0000_0001,
    SPRINT          = 0b_0000_0010,
    INTERACT        = 0b_0000_0100,
    FLASHLIGHT      = 0b_0000_1000,
    ESC             = 0b_0001_0000,
    MOVE            = 0b_0010_0000,
    LOOK            = 0b_0100_0000
}
