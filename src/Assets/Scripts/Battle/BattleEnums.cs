// Animation clips a hero plays (AnimationContainer.SetState)
public enum AnimationState { Wait, Idle, Run, Prepare, Shoot, Shoot2, Death, Disappear }

// How a hero attacks (set on the hero prefab)
public enum AttackType { Meele, LongSword, Range, Magic }

// What a battle is fought for. A city capture is started as Siege and read as City, Battle and PVE:
// one battle under four names.
public enum BattleType { PVE = 0, City = PVE, Siege = PVE, Battle = PVE, Quest, PVPLeague, PVPClan, Event, Riot, Debug }

// State of a hero in battle (HeroAI)
public enum HeroState { Wait, Run, Prepare, Shoot, Stun, Pause, Dying, Disappear }

// Kind of a floating battle label
public enum MsgType { Miss, Crit }

// Game service achievements
public enum AchievmentType { DESTROYER, INVINCIBLE, LIBERATOR, SAGE }
