using UnityEngine;

/// <summary>
/// The blob shadow under a rider in play; the shell character turns it off.
/// </summary>
public class SimpleCharacterShadow : MonoBehaviour
{
}
