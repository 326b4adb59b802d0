/*
 * Holds one hit's parameters. The constructor copies power, damage type, armour piercing,
 * knockback, knockup and hitstun from src and derives damage from power, attackTime and a set of
 * local multipliers.
 */
using UnityEngine;

public class HitDetails {
    public int power;
    public int damage;
    public DamageType damageType;
    public float armorpiercing;
    public float critMult = 1f;
    public float damageMult = 1f;
    public float knockback;
    public float knockup;
    public float hitstun;
    public int buff;

    public int damageStat;
    public int critStat;
    public int playerDamageStat;
    public int playerCritStat;
    public float playerDamageMult = 1f;
    public float playerCritMult;

    public HitDetails() {
    }

    public HitDetails( HitDetails src, int level, float attackTime, Rarity rarity, WeaponType weaponType ) {
        // With a null src every field keeps its default, for example critMult and damageMult stay
        // 1.
        if ( src != null ) {
            power = src.power;
            damageType = src.damageType;
            armorpiercing = src.armorpiercing;
            knockback = src.knockback;
            knockup = src.knockup;
            hitstun = src.hitstun;

            float levelmult = 0f;
            float minattacktime = 0f;
            float maxattacktime = 0f;
            float raritymult = 2f;
            damage = (int) (power * levelmult * attackTime * minattacktime * maxattacktime * raritymult );
        }
    }
}
