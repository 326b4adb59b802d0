/*
 * Time curve shapes: linear, sine, squared, square root and back-ease.
 */
using UnityEngine;

[ExecuteInEditMode]
public enum TimeCurve
{
    Linear = 0,
    Sin = 1,
    Squared = 2,
    Sqrt = 3,
    BackEase = 4,
}
