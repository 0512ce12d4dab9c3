/*
 * Drives one unit's Spine skeleton animation and its mesh material look. SetState maps each
 * AnimationState to a Spine animation name and a loop flag. The Spine Complete event, hooked in
 * Start, is routed by animation name to the OnShootStart, OnPrepareReady and OnDeathEnd callbacks.
 * Spell and pause methods tint the material or stop the Spine time scale. While the state is
 * Disappear, a tween lowers Opacity and FixedUpdate writes it into the material.
 */
using UnityEngine;
using Spine.Unity;
using Spine;
using AssemblyCSharp;


public class AnimationContainer : MonoBehaviour{
	public SkeletonAnimation HeroAnimation;

	public  System.Action OnPrepareReady;
	public  System.Action OnDeathEnd;
	public  System.Action OnShootStart;

	Color hideColor=new Color(0.5f,0.5f,0.5f,1);
	Color FreezeColor=new Color(68f/255f,162f/255f,1f,1);
	private AnimationState CurrentState;
	float opacity=1;

	MeshRenderer currentRenderer;

	public int CurrentClass;
	public bool Paused;

	/// <summary>
	/// Exposed as a property so the tween in SetState can animate it by the name "Opacity"; setting
	/// it does not touch the material.
	/// </summary>
	public float Opacity{get{return opacity;}set{opacity=value;}}

	
	// Use this for initialization
	void Start () {
		HeroAnimation.state.Complete+=AnimationFinished;
		// The material setters depend on this renderer, so they can only be used after Start has
		// run.
		currentRenderer=HeroAnimation.GetComponent<MeshRenderer>();

		Opacity=1;
		HeroAnimation.Update();
	}

    void OnEnable() {
        HeroAnimation.Update();
    }

	public void SetClassID(int id){
		CurrentClass = id;
	}

	public AnimationState State{get{return CurrentState;}}
	public void ResetAnimState(){
		CurrentState=AnimationState.Wait;
	}



	void FixedUpdate(){
		if (CurrentState == AnimationState.Disappear) {
				SetOpacity (opacity);
		}
	}
	
	/// <summary>
	/// The direction only flips the sign of the depth: layer 2 with direction -1 gives local z of
	/// -2, while x and y are kept.
	/// </summary>
	public void SetAnimLayer(int direction, float layer){
		
		if (direction == -1) {
			layer=-layer;
		}
		HeroAnimation.transform.localPosition=new Vector3(HeroAnimation.transform.localPosition.x,HeroAnimation.transform.localPosition.y, layer);
	}

	void DeathTrigger(){
		Debug.Log("Finaly dead");
	}




	public void FreezeAnim(){
		SetOverlayColor(Color.white);
		SetColorMix(0.5f);
	}

	public void PauseAnim(){
		// Pausing both zeroes the time scale and disables the component; ResumeAnim restores both
		// and sets the scale to 1.
		HeroAnimation.state.TimeScale=0;
		HeroAnimation.enabled=false;
		Paused=true;
	}
	public void ResumeAnim(){
		HeroAnimation.state.TimeScale=1f;
		HeroAnimation.enabled=true;
		Paused=false;
	}


	/// <summary>
	/// Freeze/Lighting/Arrow Spell
	/// </summary>
	public void FreezeSpell(){
		SetOverlayColor(FreezeColor);
		SetColorMix(0.6f);
		// Unlike PauseAnim, this leaves the component enabled and only zeroes the time scale;
		// UnFreeze undoes the scale, mix and Paused flag.
		HeroAnimation.state.TimeScale=0;
		Paused=true;
	}

	public void LightingSpell(){
		SetOverlayColor(Color.white);
		SetColorMix(0.9f);
	}
	public void ArrowSpell(){
		SetOverlayColor(Color.white);
		SetColorMix(0.7f);
	}

	public void UnFreeze(){
		HeroAnimation.state.TimeScale=1;
		SetColorMix(0);
		SetOverlayColor(Color.white);
		Paused=false;
	}



	public void SetOpacity(float value){
		// Each setter reads the renderer's material, sets one shader property and assigns the
		// material back.
		Material m = currentRenderer.material;

		m.SetFloat("_Opacity", value);

		currentRenderer.material = m;
	
	}

	public void SetColorMix(float value){	
		Material m = currentRenderer.material;
	
		m.SetFloat("_MixValue", value);
	
		currentRenderer.material = m;
		
	}
	public void SetOverlayColor(Color c){	
		Material m = currentRenderer.material;
		
		m.SetColor("_Color",c);
		
		currentRenderer.material = m;
		
	}
	/// <summary>
	/// Handlers of Spine events
	/// Read animation track events, and call corresponding behaviour evets
	/// </summary>
	/// <param name="state">State.</param>
	/// <param name="trackIndex">Track index.</param>
	void AnimationFinished(Spine.AnimationState state, int trackIndex, int loops){
		// Completions that happen while the battle is paused are dropped, so their callbacks never
		// fire.
		if (FightController.BattlePaused) {
			return;		
		}

		// Matching is by substring, so "Shoot2" also takes this branch.
		if (HeroAnimation.AnimationName.Contains ("Shoot")) {
			if (OnShootStart != null) {
				OnShootStart ();
			}
		} else if (HeroAnimation.AnimationName.Contains ("Prepare")) {
			if(CurrentClass==5){
				Debug.Log("Prepare track"+HeroAnimation.AnimationName);
			}
			if (OnPrepareReady != null) {
				// A finished Prepare fires OnShootStart and then OnPrepareReady, but only when
				// OnPrepareReady is set.
				if (OnShootStart != null) {
					OnShootStart ();
				}
				OnPrepareReady ();
			}

		} else if(HeroAnimation.AnimationName.Contains ("Dead")) {
			if(OnDeathEnd!=null){
				OnDeathEnd();
			}
		} else {
			
		}
	}
	
	
	/// <summary>
	/// Set current animation state
	/// </summary>
	/// <param name="state">animation state.</param>
	public	void SetState(AnimationState state){
		// Requesting the current state again is ignored. ResetAnimState sets Wait directly without
		// switching the animation, so a following SetState(Wait) does nothing.
		if(HeroAnimation!=null && state!=CurrentState){
			CurrentState=state;
			if(state==AnimationState.Wait){
				HeroAnimation.loop=true;
				HeroAnimation.AnimationName="Idle";
				if(CurrentClass==1){
					Debug.Log("Start Idle: "+Time.time);
				}
			}
			else		
			if(state==AnimationState.Idle){
				HeroAnimation.loop=true;
				HeroAnimation.AnimationName="Idle";
				
			}
			else if(state==AnimationState.Run){
				HeroAnimation.loop=true;
				HeroAnimation.AnimationName="Run";
				if(CurrentClass==1){
					Debug.Log("Start Running: "+Time.time);
				}
			}
			else if(state==AnimationState.Shoot){
				HeroAnimation.loop=true;
				HeroAnimation.AnimationName="Shoot";
			}
			else     if(state==AnimationState.Shoot2){
				HeroAnimation.loop=true;
				HeroAnimation.AnimationName="Shoot2";
			}
			else if(state==AnimationState.Prepare){
				// Prepare, Dead and Disappear play once, so each finishes with a single Complete
				// event.
				HeroAnimation.loop=false;
				HeroAnimation.AnimationName="Prepare";
				HeroAnimation.timeScale =1;
				HeroAnimation.Update();
				if(CurrentClass==5){
					Debug.Log("Start Prepare: "+Time.time);
				}
			}
			else if(state==AnimationState.Death){
				HeroAnimation.loop=false;
				HeroAnimation.AnimationName="Dead";
			}
			else if(state==AnimationState.Disappear){
				
				HeroAnimation.loop=false;
												// Disappear does not change the animation name. It
												// tweens Opacity linearly to 0 over 2 seconds, and
												// FixedUpdate applies each value to the material.
												GoTweenConfig cfg=new GoTweenConfig()
													.floatProp("Opacity",0.0f,false)
												   .setEaseType(GoEaseType.Linear);
									float time=2;
						var GoTween = Go.to(this, time, cfg);

							Debug.Log("Hide All");

			}
		}
	}
	

}
