using UnityEngine;

/// <summary>
/// Key bindings, read by Player through the static instance c.
/// </summary>
public class Controls
{
    public static Controls c = new Controls();

    public KeyCode left = KeyCode.LeftArrow;
    public KeyCode right = KeyCode.RightArrow;
    public KeyCode up = KeyCode.UpArrow;
    public KeyCode down = KeyCode.DownArrow;
    public KeyCode dash = KeyCode.X;
}
