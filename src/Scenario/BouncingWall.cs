/*
 * Animates a mushroom bounce object. Start sets Hit and Aim to play once and Idle to loop, gives
 * Aim the speed targetedSpeed, and starts Idle. Animate plays the "Mushroom" sound, then
 * cross-fades into Hit and queues Idle. Accelerate plays Aim followed by Idle unless IsRound is
 * set.
 */
using UnityEngine;
using System.Collections.Generic;

public class BouncingWall : MonoBehaviour {

	public Animation mushroomAnimation;
	
	public List<Animation> mushroomAnimationList;
	
	private AnimationState hitState;
	private AnimationState idleState;
	private AnimationState aimState;
	
	private string hitString = "Hit";
	private string idleString = "Idle";
	private string aimString = "Aim";
	public float targetedSpeed;// nombre pour modifier la vitesse d'animation du champignon
	public bool IsRound;
	
	// Use this for initialization
	void Start () {
		
		hitState = mushroomAnimation[hitString];
		hitState.wrapMode = WrapMode.Once;
		
		idleState = mushroomAnimation[idleString];
		idleState.wrapMode = WrapMode.Loop;
		
		aimState = mushroomAnimation[aimString];
		aimState.wrapMode = WrapMode.Once;
		aimState.speed = 10f;
		
		// Aim runs at targetedSpeed, while Hit and Idle keep their clips' own speeds.
		aimState.speed = targetedSpeed;
		mushroomAnimation.Play(idleString);
	}
	
	public void Animate(){
		
		AudioManager.PlaySound("Mushroom");
		// A null or empty list falls back to the single mushroomAnimation. Start sets wrap modes
		// only on mushroomAnimation, not on the list entries.
		if(mushroomAnimationList != null && mushroomAnimationList.Count > 0)
		{
			for(int i = 0; i < mushroomAnimationList.Count; i++)
			{
			mushroomAnimationList[i].CrossFade(hitString);
			mushroomAnimationList[i].CrossFadeQueued(idleString);
			}

		}
		else
		{
			mushroomAnimation.CrossFade(hitString);
			mushroomAnimation.CrossFadeQueued(idleString);
		}
	}
	
	public void Accelerate(){
		// Round mushrooms skip the Aim clip entirely.
		if(!IsRound){
			mushroomAnimation.Play(aimString);
			mushroomAnimation.PlayQueued(idleString);
		}
	}
}
