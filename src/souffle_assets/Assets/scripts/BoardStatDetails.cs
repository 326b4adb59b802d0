/*
 * Serializable set of five board stats, each defaulting to 1; the copy constructor copies all five
 * fields and needs a non-null src.
 */
using UnityEngine;

[System.Serializable]
public class BoardStatDetails
{
    public int airTime = 1;
    public int airControl = 1;
    public int acrobatics = 1;
    public int speed = 1;
    public int toughness = 1;

    public BoardStatDetails()
    {
      
    }

    public BoardStatDetails(BoardStatDetails src)
    {
        airTime = src.airTime;
        airControl = src.airControl;
        acrobatics = src.acrobatics;
        speed = src.speed;
        toughness = src.toughness;
    }
}
