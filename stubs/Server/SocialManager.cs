// Stand-in for the game's social sign-in (SocialManager): the player is never signed in, so OnLogin/OnLogout are
// never raised and there is no player data (no photo) for any level.
using System;
using UnityEngine;

public class SocialManager : MonoBehaviour
{
	public static SocialManager inst { get; private set; }

	public Action OnLogin;
	public Action OnLogout;

	void Awake()
	{
		inst = this;
	}

	public SocialPlayerData GetPlayerData(int level)
	{
		return null;
	}
}

public class SocialPlayerData
{
	public Sprite photo;
}
