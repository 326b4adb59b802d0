/*
 * Holds inspector data only: cue names, player objects and a menu flag.
 */
using UnityEngine;

public class PositionalMusicPlayer : MonoBehaviour
{
    public string[] cue;
    public GameObject[] musicPlayers;
    public bool isMenu;
}
