/// <summary>What a map task or a prize gives.</summary>
public enum RewardType
{
	None,
	Coins,
	UnlockChest,
	UnlockRoulette,
	Life,
	LifeUnlim,
	Steps,
	Twist,
	Mix,
	Firework,
	Del,
	Broom,
	Boer,
	Bomb,
	FireworkGame,
}
