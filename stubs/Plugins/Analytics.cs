// Stand-in for the Google Universal Analytics plugin's companion component (the host puts one in the first
// scene): its Awake makes the shared tracker reachable as Analytics.gua.
using UnityEngine;

public class Analytics : MonoBehaviour
{
	public static GoogleUniversalAnalytics gua;

	void Awake()
	{
		gua = GoogleUniversalAnalytics.Instance;
	}
}
