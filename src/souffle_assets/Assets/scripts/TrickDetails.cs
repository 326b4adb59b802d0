/*
 * Serializable trick data; the copy constructor clones the anims array so copies don't share it,
 * which needs a non-null src.anims.
 */
using UnityEngine;

[System.Serializable]
public class TrickDetails {
    public TrickSlot trickSlot = TrickSlot.None;
    public Skater.TrickType trickType = Skater.TrickType.NumTricks;
    public string inputIcon = string.Empty;
    public string[] anims;
    public int purchasePreReq = -1;

    public TrickDetails() {

    }

    public TrickDetails( TrickDetails src ) {
        trickSlot = src.trickSlot;
        trickType = src.trickType;
        inputIcon = src.inputIcon;
        anims = (string[])src.anims.Clone();
        purchasePreReq = src.purchasePreReq;
    }
}
