/*
 * Holds a usable item's description, buff and longterm flag.
 */
using UnityEngine;

public class UseDetails {
    public string description;
    public int buff;
    public bool longterm;

    public UseDetails() {

    }
}
