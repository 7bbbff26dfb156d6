// Stand-in for I2 Localization's ScriptLocalization: Get(term) is the term's translation (LocalizationManager).
namespace I2.Loc
{
	public static class ScriptLocalization
	{
		public static string Get(string Term)
		{
			return LocalizationManager.GetTermTranslation(Term);
		}
	}
}
