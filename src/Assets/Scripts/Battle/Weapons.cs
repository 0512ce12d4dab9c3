using UnityEngine;

// Attack values a hero gives to its weapon
public class WeaponStat {
	public int Damage;
	public int LineID;

	public WeaponStat() { }

	public WeaponStat(int damage) {
		Damage = damage;
	}
}

// A weapon that hits heroes of the other team
public class Weapon : MonoBehaviour {
	public float Damage;
	public float Heal;
	public int HeroID;
	public int OwnerID;
	public int Type;

	public void SetStats(WeaponStat stat) { }
}

// A melee weapon held by a hero: it hits only while enabled
public class AttachedWeapon : MonoBehaviour {
	public void SetOwner(int team, int hero) { }
	public void SetStats(WeaponStat stat) { }
	public void EnableWeapon() { }
	public void DisableWeapon() { }
}

// An arrow flying to its target
public class Arrow : MonoBehaviour {
	public void SetOwner(int team, int hero) { }
	public void SetParameters(float direction, Vector2 target, float speed) { }
}

// A magic ball flying to its target
public class MagicBall : MonoBehaviour {
	public void SetOwner(int team, int hero) { }
	public void SetParameters(float direction, Vector2 target, float speed) { }
}

// The place on a ranged hero where its arrows and balls start
public class WeaponPlace : MonoBehaviour {
}

// A spell cast on the battle field
public class MagicSpell : MonoBehaviour {
	public int SpellID;

	public void SetMagicStat(MagicSkillStat stat) { }
	public void SetTarget(Vector2 target) { }
	public void SetTargetHero(HeroAI hero) { }
}
