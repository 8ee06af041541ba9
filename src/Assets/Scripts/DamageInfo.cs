using UnityEngine;

// What an arrow's hit hands to the enemy's ApplyDamage.
public class DamageInfo
{
    /// <summary>
    /// The tests expect this arrow destroyed after the hit, even on an invulnerable orc.
    /// </summary>
    public GameObject Projectile;
    public bool Headshot;
    public bool Special;
}
