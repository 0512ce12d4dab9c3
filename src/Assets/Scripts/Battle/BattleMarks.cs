using UnityEngine;

// A place of a hero on the battle field; Line is its line from the front
public class BattlePosition : MonoBehaviour {
	public int Line;
}

// The icon of a hero class in battle views
public class BattleIcon : MonoBehaviour {
	public int BasicClass;
}
