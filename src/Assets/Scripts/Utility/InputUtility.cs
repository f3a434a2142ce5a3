/*
 * Small helpers that query touches by fingerId. Pressed, Released and Touching return false while
 * blockInput is set.
 */
using UnityEngine;

public static class InputUtility
{
    public static bool blockInput = false;

    public enum InputType
    {
        SPAWN_BUTTON
    }
    
    /// <summary>
    /// True only on the frame the finger's touch begins.
    /// </summary>
    public static bool Pressed(int id = 0)
    {
        if (blockInput == true) return false;
        
        for (int i = 0; i < Input.touches.Length; i++)
        {
            if (Input.touches[i].fingerId == id && Input.touches[i].phase == TouchPhase.Began)
            {
                return true;
            }
        }

        return false;
    }

    // SPAWN_BUTTON: a tap of any finger (closes a tutorial panel)
    public static bool Pressed(InputType type)
    {
        for (int i = 0; i < Input.touches.Length; i++)
        {
            // Goes through Pressed(int), so blockInput still applies.
            if (Pressed(Input.touches[i].fingerId)) return true;
        }
        return false;
    }

    public static bool Released(int id = 0)
    {
        if (blockInput == true) return false;
        
        for (int i = 0; i < Input.touches.Length; i++)
        {
            if (Input.touches[i].fingerId == id && (Input.touches[i].phase == TouchPhase.Ended || Input.touches[i].phase == TouchPhase.Canceled))
            {
                return true;
            }
        }

        return false;
    }

    public static bool Touching(int id = 0)
    {
        if (blockInput == true) return false;
        
        for (int i = 0; i < Input.touches.Length; i++)
        {
            // Began counts as touching, so this is true from the first frame.
            if (Input.touches[i].fingerId == id && (Input.touches[i].phase == TouchPhase.Stationary || Input.touches[i].phase == TouchPhase.Moved || Input.touches[i].phase == TouchPhase.Began))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Ignores blockInput. With no touch for that id it falls back to the mouse position, which
    /// also lets it work with a mouse.
    /// </summary>
    public static Vector3 Position(int id = 0)
    {
        
        for (int i = 0; i < Input.touches.Length; i++)
        {
            if (Input.touches[i].fingerId == id)
            {
                return Input.touches[i].position;
            }
        }
        return Input.mousePosition;
    }
}
