/*
 * Keeps Keyboard's key flags for the current and previous frame, so callers can ask whether a key
 * was just pressed, is held or was just released. It also updates the move and look axes from
 * those states.
 */
using UnityEngine;

public class InputManager : Singleton<InputManager>
{
    public Vector2 MoveAxis = Vector2.zero;
    public Vector2 LookAxis = Vector2.zero;

    private Keyboard keyboard;

    private KEY currentKeyState;
    private KEY previousKeyState;

    void Awake()
    {
        keyboard = new Keyboard();
        currentKeyState = KEY.NONE;
    }

    void Update()
    {
        // The previous state must be saved before polling, or the pressed and released checks
        // would compare a frame with itself.
        previousKeyState = currentKeyState;
        currentKeyState = keyboard.Update(currentKeyState);

        if (KeyPressed(KEY.MOVE) || KeyDown(KEY.MOVE))
        {
            // Normalizing keeps diagonal moves at unit length: raw (1, 1) becomes about (0.71,
            // 0.71).
            MoveAxis = new Vector2(Input.GetAxisRaw("Horizontal"), Input.GetAxisRaw("Vertical")).normalized;
        }
        else if (KeyReleased(KEY.MOVE))
        {
            MoveAxis = Vector2.zero;
        }

        if(KeyPressed(KEY.LOOK) || KeyDown(KEY.LOOK))
        {
            LookAxis = new Vector2(Input.GetAxis("Mouse X"), Input.GetAxis("Mouse Y"));
        }
        else if(KeyReleased(KEY.LOOK))
        {
            LookAxis = Vector2.zero;
        }
    }

    /// <summary>
    /// Pressed means down now and up last frame; Down means held in both frames; Released means up
    /// now and down last frame. Each returns true if any listed key matches, and false when none
    /// are passed.
    /// </summary>
    public bool KeyPressed(params KEY[] keys)
    {
        foreach (KEY key in keys)
        {
            if (keyboard.IsKeyDown(currentKeyState, key) && keyboard.IsKeyUp(previousKeyState, key))
            {
                return true;
            }
        }

        return false;
    }

    public bool KeyDown(params KEY[] keys)
    {
        foreach (KEY key in keys)
        {
            if ((keyboard.IsKeyDown(currentKeyState, key) && keyboard.IsKeyDown(previousKeyState, key)))
            {
                return true;
            }
        }

        return false;
    }

    public bool KeyReleased(params KEY[] keys)
    {
        foreach (KEY key in keys)
        {
            if (keyboard.IsKeyUp(currentKeyState, key) && keyboard.IsKeyDown(previousKeyState, key))
            {
                return true;
            }
        }

        return false;
    }
}
