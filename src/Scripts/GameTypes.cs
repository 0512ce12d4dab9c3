// State of a city on the map
public enum BuildingStatus { NotAvaliable, Avaliable, Captured, Riot }

// Effect of a general science upgrade
public enum EffectType { None }

// Hero parameters; the value is the stat id of the static data
public enum HeroParameterTypes {
	Strength = 1, Agility = 2, Intelect = 3, Speed = 4, CriticalHitChance, DodgeChance, HitPoints, CriticalHitPower,
	AttackSpeed, HandAttackArmor, RangeAttackArmor, AttackRange, MoveSpeed
}

// Player resources; icons are indexed by type - 1
public enum ResourceType { Gold = 1, Crystals = 2, MagicDust, QuestPoints, TrainingPoints }

// The four sciences
public enum ScienceType { General, Stats, Heroes, Battle }

// Map events; the value is the server's event type id
public enum TypeOfEvent { Hire = 1, Exchange = 2, Siege = 3, Revolt = 4 }

// Message window kinds
public static class MessageType {
	public const int Information = 1;
}

// Actions a player takes, for logs
public static class PlayerActions {
	public const int Shop = 0;
}

// Kinds of text a member shows
public static class txt_type {
	public const int alert = 0;
}
