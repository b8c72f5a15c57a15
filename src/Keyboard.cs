/*
 * Turns Unity input axes into bit flags. Update sets or clears one flag per named axis and leaves
 * other bits as passed in; the two checks test a flag set against a key mask.
 */
using UnityEngine;

public class Keyboard
{
    public KEY Update(KEY keyState)
    {
        // Any nonzero raw value, of either sign, counts as held.
        if (Input.GetAxisRaw("Crouch") != 0)
        {
            keyState |= KEY.CROUCH;
        }
        else
        {
            keyState &= ~KEY.CROUCH;
        }

        if (Input.GetAxisRaw("Sprint") != 0)
        {
            keyState |= KEY.SPRINT;
        }
        else
        {
            keyState &= ~KEY.SPRINT;
        }

        if (Input.GetAxisRaw("Interact") != 0)
        {
            keyState |= KEY.INTERACT;
        }
        else
        {
            keyState &= ~KEY.INTERACT;
        }

        if (Input.GetAxisRaw("Flashlight") != 0)
        {
            keyState |= KEY.FLASHLIGHT;
        }
        else
        {
            keyState &= ~KEY.FLASHLIGHT;
        }

        if (Input.GetAxisRaw("Cancel") != 0)
        {
            keyState |= KEY.ESC;
        }
        else
        {
            keyState &= ~KEY.ESC;
        }

        // Either move axis, or either mouse axis, is enough to set MOVE or LOOK.
        if (Input.GetAxisRaw("Horizontal") != 0 || Input.GetAxisRaw("Vertical") != 0)
        {
            keyState |= KEY.MOVE;
        }
        else
        {
            keyState &= ~KEY.MOVE;
        }

        if (Input.GetAxisRaw("Mouse X") != 0 || Input.GetAxisRaw("Mouse Y") != 0)
        {
            keyState |= KEY.LOOK;
        }
        else
        {
            keyState &= ~KEY.LOOK;
        }

        return keyState;
    }

    public bool IsKeyDown(KEY keyState, KEY key)
    {
        // Every bit of the mask must be set. For a CROUCH|SPRINT mask with only CROUCH held this
        // is false, and IsKeyUp below is true because a bit is missing.
        if ((keyState & key) == key)
            return true;

        return false;
    }

    public bool IsKeyUp(KEY keyState, KEY key)
    {
        if ((keyState & key) != key)
            return true;

        return false;
    }
}
