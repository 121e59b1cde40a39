using UnityEngine;

// The spikes of a SpikeTrapWall (tag "SpikeWall"): once they have killed the ninja the wall leaves them out.
public class SpikeTrapTrigger : MonoBehaviour
{
	/// <summary>
	/// False until these spikes have killed the ninja. The wall reads it to leave them out.
	/// </summary>
	public bool HasKilled = false;
}
