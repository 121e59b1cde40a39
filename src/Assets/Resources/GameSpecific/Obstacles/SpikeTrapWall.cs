/*
 * Runs a timed spike wall: once ActivateTrap stamps the start time, Update moves through phases by
 * elapsed time, easing the trigger object's x scale from 1 up to 3 as a warning, then to 10 with
 * its collider on, then back to 1. After that the trap resets and can be triggered again. Phases
 * advance only while Controller._Instance.final_kill is false and HUD.buttonEnabled is true.
 */
using UnityEngine;

public class SpikeTrapWall : MonoBehaviour 
{
	public SpikeTrapTrigger _stt;
	bool Activated = false;
	float ActivationTime = 0.0f;
	
	public float BeforeWarningDuration = 1.0f;
	public float WarningDuration = 1.0f;
	public float OponedDuration = 1.0f;
	
	public float WarningPopMinSpeed = 1.0f;
	public float SpikePopMinSpeed = 1.0f;
	public float RetractMinSpeed = 1.0f;
	
	
	// Use this for initialization
	void Start () 
	{
		_stt.collider.enabled = false;
	}
	
	// Update is called once per frame
	void Update () 
	{
		// Time.time keeps running while these checks fail, so once they pass again the phase is
		// picked from the full time since activation.
		if (Activated && Controller._Instance.final_kill == false && HUD.buttonEnabled == true) 
		{
			float TimeDiff = Time.time - ActivationTime;
			if(TimeDiff < BeforeWarningDuration)
			{
				_stt.transform.localScale = new Vector3(1, 1, 1);
			}
			else if(TimeDiff < BeforeWarningDuration + WarningDuration)
			{
				// Each frame moves by the remaining distance times deltaTime; if that step is
				// under the minimum speed and the gap still exceeds it, the step becomes exactly
				// the minimum. Example: x=1, target 3, deltaTime 0.033 gives a step of 0.066; with
				// minimum 1 the gap of 2 exceeds 1, so x jumps by 1.
				Vector3 DiffScale = new Vector3(3, 1, 1) - _stt.transform.localScale;
				float Diff = DiffScale.magnitude;
				DiffScale = DiffScale * Time.deltaTime;
				if(WarningPopMinSpeed > DiffScale.magnitude && Diff > WarningPopMinSpeed)
				{
					DiffScale = DiffScale.normalized * WarningPopMinSpeed;
				}
				_stt.transform.localScale += DiffScale;
			}
			else if(TimeDiff < BeforeWarningDuration + WarningDuration + OponedDuration)
			{
				_stt.collider.enabled = true;
				Vector3 DiffScale = new Vector3(10, 1, 1) - _stt.transform.localScale;
				float Diff = DiffScale.magnitude;
				DiffScale = DiffScale * Time.deltaTime;
				if(SpikePopMinSpeed > DiffScale.magnitude && Diff > SpikePopMinSpeed)
				{
					DiffScale = DiffScale.normalized * SpikePopMinSpeed;
				}
				_stt.transform.localScale += DiffScale;
			}
			else if(_stt.HasKilled == false && _stt.transform.localScale.x > 1.1f)
			{
				_stt.collider.enabled = false;
				Vector3 DiffScale = new Vector3(1, 1, 1) - _stt.transform.localScale;
				float Diff = DiffScale.magnitude;
				DiffScale = DiffScale * Time.deltaTime;
				if(RetractMinSpeed > DiffScale.magnitude && Diff > RetractMinSpeed)
				{
					DiffScale = DiffScale.normalized * RetractMinSpeed;
				}
				_stt.transform.localScale += DiffScale;
			}
			else
			{
				Activated = false;
				ActivationTime = 0.0f;
				_stt.collider.enabled = false;
			}
		}
	}
	
	/// <summary>
	/// Calls made while the trap is already running are ignored, so the timer is not restarted.
	/// </summary>
	public void ActivateTrap()
	{
		if(!Activated)
		{
			ActivationTime = Time.time;
			Activated = true;
		}
	}
}
