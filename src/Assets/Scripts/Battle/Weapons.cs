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

// A weapon that hits heroes of the other team: its trigger touching the body of an enemy hero alive calls
// HeroAI.HitByWeapon
public class Weapon : MonoBehaviour {
	public float Damage;
	public float Heal;
	public int HeroID;
	public int OwnerID;
	public int Type;

	protected WeaponStat Stats;

	public void SetStats(WeaponStat stat) {
		Stats = stat;
		Damage = stat.Damage;
	}

	public void SetOwner(int team, int hero) {
		OwnerID = team;
		HeroID = hero;
	}

	void OnTriggerEnter2D(Collider2D other) {
		HeroAI hero = other.GetComponentInParent<HeroAI>();
		if (hero != null && hero.gameObject == other.gameObject && hero.TeamID != OwnerID && hero.Alive && CanHit(hero)) {
			hero.HitByWeapon(this);
			OnHit();
		}
	}

	// Arrows and swords hit on their own line only
	protected virtual bool CanHit(HeroAI hero) {
		return Stats == null || hero.LineID == Stats.LineID;
	}

	protected virtual void OnHit() {
	}
}

// A melee weapon held by a hero: its trigger is on only while the hero strikes
public class AttachedWeapon : Weapon {
	public BoxCollider2D Blade;

	public void EnableWeapon() {
		Blade.enabled = true;
	}

	public void DisableWeapon() {
		Blade.enabled = false;
	}
}

// A shot flying on its straight way until it hits or leaves the field
public class Missile : Weapon {
	private Vector2 Way;
	private float Speed;
	private static float Bound = 12f;

	public void SetParameters(float direction, Vector2 target, float speed) {
		Way = target;
		Speed = speed;
	}

	void FixedUpdate() {
		if (FightController.BattlePaused)
			return;
		transform.position += (Vector3)(Way * Speed * 0.1f);
		if (Mathf.Abs(transform.position.x) > Bound) {
			Destroy(gameObject);
		}
	}

	void OnDisable() {
		Destroy(gameObject);
	}
}

// An arrow: HeroAI puts it away when it hits or misses
public class Arrow : Missile {
}

// A magic ball: it hits enemies of the lines beside too, and is gone with its hit
public class MagicBall : Missile {
	protected override bool CanHit(HeroAI hero) {
		return true;
	}

	protected override void OnHit() {
		Destroy(gameObject);
	}
}

// The place on a ranged hero where its arrows and balls start
public class WeaponPlace : MonoBehaviour {
}

// A spell cast on a hero: after its cast time it damages (or heals) the hero, it shows for its active time
public class MagicSpell : MonoBehaviour {
	public int SpellID;

	private MagicSkillStat Stat;
	private HeroAI Target;

	public void SetMagicStat(MagicSkillStat stat) {
		Stat = stat;
	}

	public void SetTarget(Vector2 target) {
		transform.position = target;
	}

	public void SetTargetHero(HeroAI hero) {
		Target = hero;
		if (SpellID == 1) {
			hero.StartLighting();
		}
		else if (SpellID == 2) {
			hero.StartArrowWall();
		}
		else if (SpellID == 4) {
			hero.StartFreeze();
		}
		Invoke("Hit", Stat.CastTime);
		Invoke("Finish", Stat.ActiveTime);
	}

	void Hit() {
		if (!Target.Alive)
			return;
		if (Stat.Positive) {
			Target.SpellHeal(Stat.Power, 0f);
		}
		else {
			Target.SpellDamage(Stat.Power, 0f);
		}
	}

	void Finish() {
		if (SpellID == 1) {
			Target.EndLighting();
		}
		else if (SpellID == 2) {
			Target.EndArrowWall();
		}
		else if (SpellID == 4) {
			Target.EndFreeze();
		}
		Destroy(gameObject);
	}
}
