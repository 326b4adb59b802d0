/*
 * Per-touch record holding the current and press-down positions plus state flags.
 */
using UnityEngine;

internal struct TouchInfo
{
    public Vector2 position;

    public Vector2 downPosition;

    public bool down;

    public bool pressed;

    public bool up;

    public bool active;

    public bool handled;
}
