/*
 * Gives a button a short pulse: Jump scales its transform to power, then back to 1, each step
 * taking half of time.
 */
using UnityEngine;

public class ActionButton : MonoBehaviour {

	public ActionButton () {
		
	}

	public void Jump (float power, float time) {
		GoTweenChain chain = new GoTweenChain();
		GoTweenConfig config = new GoTweenConfig().scale(power, false).setEaseType(GoEaseType.Linear);
		// Example: time 0.4 gives 0.2 s to reach power and 0.2 s to return to 1.
		chain.append(Go.to(this.transform, time * .5f, config));

		GoTweenConfig config2 = new GoTweenConfig().scale(1f, false);
		chain.append(Go.to(this.transform, time * .5f, config2));
		chain.play();
	}
}
