/// <summary>
/// The level's game mode. The declaration order is the editor dropdown index and the number stored in level
/// files (`mode`), so it must not change: Standart = 0, Batle = 1, then the others.
/// </summary>
public enum Match3LevelMode
{
	Standart = 0,
	Batle = 1,
	Pyramid,
	Pyramid2,
	Well,
	Sfinks,
	Totem,
	Beam,
	Rock,
	IndiaMan,
	WarpTime
}
