/*
 * Holds a ship part's placement and zone as two integers.
 */
using UnityEngine;

public class ShipDetails {
    public int placement;
    public int zone;

    public ShipDetails() {

    }
}
