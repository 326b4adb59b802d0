/*
 * Inspector data container holding the clips for one TerrainType: single clips for roll, grinds
 * and slides, and arrays of variants for turns, landings, bails, bounces, body falls and hand
 * slaps.
 */
using UnityEngine;

[AddComponentMenu("Audio/Terrain Sounds")]

public class TerrainSounds : MonoBehaviour
{
    public TerrainType terrainType;
    public AudioClip roll;
    public AudioClip boardGrind;
    public AudioClip boardSlide;
    public AudioClip tailSlide;
    public AudioClip[] turnSweetener;
    public AudioClip[] deckLand;
    public AudioClip[] powerSlide;
    public AudioClip[] powerSlideLong;
    public AudioClip[] boardBailDeck;
    public AudioClip[] boardBounce;
    
    public AudioClip[] bodyfallHeavy;
    public AudioClip[] bodyfallLight;
    public AudioClip[] handslap;
}
