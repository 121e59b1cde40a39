using UnityEngine;

// The ninja's special effects (on "Ninja"): each puts a copy of its effect prefab where it is told and removes it after LifeTime.
public class PlayerSPFXManager : MonoBehaviour
{
	/// <summary>
	/// Each effect call makes a new instance, so overlapping calls each leave their own copy until
	/// it is destroyed.
	/// </summary>
	public GameObject SushiExplosionFX;
	public GameObject SharkExplosionFX;
	public GameObject EnemyAlertFX;
	public GameObject FallingLeavesFX;
	public GameObject LandFX;
	public GameObject JumpStartFX;
	public GameObject HitFX;
	public GameObject SmokeBombFX;
	public float LifeTime = 2f;

	public void SushiExplosion(Vector3 pos, bool shark)
	{
		if (shark)
		{
			Spawn(SharkExplosionFX, pos);
		}
		else
		{
			Spawn(SushiExplosionFX, pos);
		}
	}

	public void EnemyAlert(Vector3 pos)
	{
		Spawn(EnemyAlertFX, pos);
	}

	public void FallingLeaves(Vector3 pos)
	{
		Spawn(FallingLeavesFX, pos);
	}

	// the dust of a landing, turned away from the surface the ninja landed on ("Bottom", "Top", "Left", "Right")
	public void Land(string position)
	{
		// The dust is placed at the ninja's own position. "Bottom", or any string not tested
		// below, keeps the prefab's own rotation.
		GameObject fx = Spawn(LandFX, transform.position);
		if (position == "Top")
		{
			fx.transform.rotation = Quaternion.Euler(0, 0, 180);
		}
		else if (position == "Left")
		{
			fx.transform.rotation = Quaternion.Euler(0, 0, -90);
		}
		else if (position == "Right")
		{
			fx.transform.rotation = Quaternion.Euler(0, 0, 90);
		}
	}

	// called at each step of a dash: the take-off dust goes where the ninja leaves from, at step 0
	public void JumpStart(int step, float scale)
	{
		// Every later step of the dash does nothing, so one dash gives exactly one puff.
		if (step == 0)
		{
			GameObject fx = Spawn(JumpStartFX, transform.position);
			fx.transform.localScale = Vector3.one * scale;
		}
	}

	public void HitEffect()
	{
		// HitEffect and SmokeBomb need a child named "Pivot" under this object.
		Spawn(HitFX, transform.FindChild("Pivot").position);
	}

	public void SmokeBomb()
	{
		Spawn(SmokeBombFX, transform.FindChild("Pivot").position);
	}

	GameObject Spawn(GameObject prefab, Vector3 pos)
	{
		GameObject fx = Instantiate(prefab) as GameObject;
		fx.transform.position = pos;
		// Activated explicitly so that a prefab saved inactive still shows.
		fx.SetActive(true);
		// LifeTime must cover the longest effect, or the effect is cut off mid-play.
		Destroy(fx, LifeTime);
		return fx;
	}
}
