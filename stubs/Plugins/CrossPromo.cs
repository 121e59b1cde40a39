// Stand-in for the game's cross-promotion device query: whether the studio's Run'n'Gun app is installed.
// No such app is on this machine, so it answers false; each ask is counted in Asked and logged.
using UnityEngine;

public static class CrossPromo
{
	public static int Asked;

	public static bool CheckRnG()
	{
		Asked++;
		Engine.Log("cross promo: Run'n'Gun installed? no");
		return false;
	}
}
