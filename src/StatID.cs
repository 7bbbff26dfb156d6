/// <summary>
/// Game events sent to GameStatistic.SendVar; each feeds the stat named in GameStatistic.
/// </summary>
public enum StatID
{
	Steps,
	LevelTime,
	Stars,
	MatchFreeze,
	MatchUnder,
	MatchBox,
	MatchBrick,
	MatchBag,
	MatchSpecial,
	DownElem,
	OpenBox
}
