/// <summary>
/// Screen layouts the UI switches between (see ScreenOrientationsController).
/// </summary>
public enum ScreenOrient
{
	Portrait,
	iPadPortrait,
	iPadLandscape,
	Landscape
}
