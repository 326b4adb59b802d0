/*
 * Holds a weapon's configuration: animation, effect and sound names, targeting and range settings,
 * timing values, and three HitDetails. The copying constructor duplicates each configured field
 * from src and derives attackTime from the clip timing. It then builds fresh HitDetails for hit1
 * to hit3 from the source hits, passing that attackTime, the level and the rarity. GetHit returns
 * the hits by zero-based index.
 */
using UnityEngine;

public class WeaponDetails {
    public EquipWeight weight;
    public WeaponType equiptype = WeaponType.Assault;
    public AttackAnim attackAnim;
    public ReloadAnim reloadAnim;
    public bool dmgOneShot;
    public bool effectOneShot;
    public bool soundOneShot;
    public string shootEffect;
    public string powerOnEffect;
    public string powerOnSound;
    public string powerOffSound;
    public string shootSound;
    public string loopSound;
    public string reloadSound;
    public string reloadEffect;
    public string attack;
    public TargetingStyle targetingStyle;
    public bool aimWeapon = true;
    public string hitEffect;
    public float hitEffectChance = 1f;
    public string hitSound;
    public string hudIcon;
    public int clipSize = 1;
    public int ammoCost;
    public int extraAttacks;
    public bool endOnAnimLooped;
    public HitDetails hit1;
    public HitDetails hit2;
    public HitDetails hit3;
    /// <summary>
    /// Stored and copied, but GetHit accepts indices 0 to 2 regardless of this value.
    /// </summary>
    public int numHits = 3;
    public float delay;
    public float recovery;
    public float refire;
    public float speed;
    public float blastRadius;
    public float arc;
    public float range;
    public float rangeDmgScale = 1f;
    public float rangeKBScale = 1f;
    public float minRange;
    public bool flatRange;
    public bool cancelable = true;
    public bool hitsFriends;
    public bool hitsEnemies = true;
    public bool noRunning;
    public bool mustBeStationary;
    public string lingeringDmg;
    public string weaponCollectible;
    public float facingTimeLimit;
    public float cooldown;
    public float prefRange = -1f;
    public int weaponIndex;
    /// <summary>
    /// Set only by the copying constructor; it stays 0 on an instance made with the empty
    /// constructor.
    /// </summary>
    public float attackTime;

    public WeaponDetails() {
    }

    /// <summary>
    /// src must be non-null, but its hits may be null, since HitDetails then keeps its defaults.
    /// </summary>
    public WeaponDetails( WeaponDetails src, int level, Rarity rarity ) {
        weight = src.weight;
        equiptype = src.equiptype;
        attackAnim = src.attackAnim;
        reloadAnim = src.reloadAnim;
        dmgOneShot = src.dmgOneShot;
        effectOneShot = src.effectOneShot;
        soundOneShot = src.soundOneShot;
        shootEffect = src.shootEffect;
        powerOnEffect = src.powerOnEffect;
        powerOnSound = src.powerOnSound;
        powerOffSound = src.powerOffSound;
        shootSound = src.shootSound;
        loopSound = src.loopSound;
        reloadSound = src.reloadSound;
        reloadEffect = src.reloadEffect;
        attack = src.attack;
        targetingStyle = src.targetingStyle;
        aimWeapon = src.aimWeapon;
        hitEffect = src.hitEffect;
        hitEffectChance = src.hitEffectChance;
        hitSound = src.hitSound;
        hudIcon = src.hudIcon;
        clipSize = src.clipSize;
        ammoCost = src.ammoCost;
        extraAttacks = src.extraAttacks;
        endOnAnimLooped = src.endOnAnimLooped;
        delay = src.delay;
        recovery = src.recovery;
        refire = src.refire;
        speed = src.speed;
        blastRadius = src.blastRadius;
        arc = src.arc;
        range = src.range;
        rangeDmgScale = src.rangeDmgScale;
        rangeKBScale = src.rangeKBScale;
        numHits = src.numHits;
        minRange = src.minRange;
        flatRange = src.flatRange;
        cancelable = src.cancelable;
        hitsFriends = src.hitsFriends;
        hitsEnemies = src.hitsEnemies;
        noRunning = src.noRunning;
        mustBeStationary = src.mustBeStationary;
        lingeringDmg = src.lingeringDmg;
        weaponCollectible = src.weaponCollectible;
        facingTimeLimit = src.facingTimeLimit;
        cooldown = src.cooldown;
        prefRange = src.prefRange;
        weaponIndex = src.weaponIndex;

        // Average time per shot across one clip: the first delay, clipSize - 1 refires and the
        // recovery, divided by clipSize. For example, delay 0.2, refire 0.1, clipSize 5 and
        // recovery 0.6 give (0.2 + 0.4 + 0.6) / 5 = 0.24. The numerator is a float, so clipSize 0
        // gives infinity or NaN rather than an exception.
        attackTime = ( delay + refire * ( clipSize - 1 ) + recovery ) / clipSize;
        // Computed before the hits because each HitDetails takes it. A null source hit still
        // yields a non-null HitDetails with default values.
        hit1 = new HitDetails( src.hit1, level, attackTime, rarity, equiptype );
        hit2 = new HitDetails( src.hit2, level, attackTime, rarity, equiptype );
        hit3 = new HitDetails( src.hit3, level, attackTime, rarity, equiptype );
    }

    public HitDetails GetHit( int index ) {
        // Any index outside 0 to 2 returns null, so callers must check the result.
        switch (index) {
            case 0: return hit1;
            case 1: return hit2;
            case 2: return hit3;
        }

        return null;
    }
}
