/// <summary>
/// Shared base for enemy components that routes a kill or an attack to whichever concrete enemy
/// script sits on the same GameObject. Murdered plays the kill sound and hides the LightHalo child.
/// It uses the slow-motion sound when the Ninja's Controller reports final_kill. It then clears the
/// matching isAlive flag so that subclass's Update runs its death path, and decrements Game's enemy
/// count. Attack forwards to the matching animation manager. Subclasses set _isDead in their Death,
/// after which Murdered returns at once.
/// </summary>
public class Enemy : UnityEngine.MonoBehaviour {
	[UnityEngine.HideInInspector]
	public bool alert;
	[UnityEngine.HideInInspector]
	protected bool _isDead;

	void Awake ()
	{
		alert = false;
		_isDead = false;
	}


	public void Murdered()
	{
		if (_isDead) return;

		var final_kill = UnityEngine.GameObject.Find("Ninja").GetComponent<Controller>().final_kill;
		this.transform.FindChild("LightHalo").gameObject.SetActive(false);

		if(final_kill)
			AudioManager.PlaySound("Kill_Slow_Motion");
		else
			AudioManager.PlaySound("Kill");
		
		// Priority order: EnemyStatic if present, then EnemyTurningScared, then EnemyPatrol; with
		// none of these the object is treated as EnemyPatrolShark.
		if (GetComponent<EnemyStatic>() == null && GetComponent<EnemyTurningScared>() == null && GetComponent<EnemyPatrol>() == null)
		{
			GetComponent<EnemyPatrolShark>().isAlive = false;
		}
		else if (GetComponent<EnemyStatic>() == null && GetComponent<EnemyTurningScared>() == null)
		{
			GetComponent<EnemyPatrol>().isAlive = false;
		}
		else if (GetComponent<EnemyStatic>() == null)
		{
			GetComponent<EnemyTurningScared>().isAlive = false;
		}
		else
		{
			GetComponent<EnemyStatic>().isAlive = false;
		}
		
		Game.DecreaseEnemyCount();
	}

	public void Attack(float distanceFromPlayer, UnityEngine.Vector3 ninjaPos)
	{
		if (GetComponent<EnemyStatic>() == null && GetComponent<EnemyTurningScared>() == null && GetComponent<EnemyPatrol>() == null)
		{
			GetComponent<EnemyPatrolShark_AnimationManager>().Attack(distanceFromPlayer, ninjaPos);
		}
		else if(GetComponent<EnemyStatic>() == null && GetComponent<EnemyTurningScared>() == null) 
		{
			GetComponent<EnemyPatrol_AnimationManager>().Attack(distanceFromPlayer, ninjaPos);
		}
		else if (GetComponent<EnemyStatic>() == null)
		{
			GetComponent<EnemyTurningScared_AnimationManager>().Attack(distanceFromPlayer, ninjaPos);
		}
		else
		{
			GetComponent<EnemyStatic_AnimationManager>().Attack(distanceFromPlayer, ninjaPos);
		}
	}

	public void PlayHitSound()
	{
		AudioManager.PlaySound("Hit");
	}
}
