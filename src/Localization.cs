/// <summary>
/// Text by key for code that is not a Localize component: the I2 term's translation.
/// </summary>
public static class Localization
{
	public static string GetText(string key)
	{
		return I2.Loc.LocalizationManager.GetTermTranslation(key);
	}
}
