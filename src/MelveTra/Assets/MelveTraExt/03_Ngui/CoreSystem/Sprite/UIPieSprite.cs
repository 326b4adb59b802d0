/*
 * Pie-shaped sprite whose setters forward the angle, start offset and direction to the owner mesh.
 * angleOffset defaults to a quarter turn (π/2 radians) and clockwise defaults to true.
 */
using UnityEngine;
using System;

public class UIPieSprite : UIImageSprite
{
    public float angle = 0f;
    public int totalSlices;
    public int currentSlice;
    public float angleOffset = (float)System.Math.PI / 2f;
    public bool clockwise = true;

    public UIPieSprite() { }

    public void SetPieAngle(float currentAngle)
    {
        owner.SetPieAngle(currentAngle);
    }

    public void SetAngleOffset(float offset)
    {
        owner.SetAngleOffset(offset);
    }

    public void SetOrientation(bool clockwise)
    {
        owner.SetOrientation(clockwise);
    }
}
