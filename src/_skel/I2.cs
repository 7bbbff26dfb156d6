// Skeleton: a generated placeholder with empty bodies, to be replaced by the real type at its own path.
namespace I2.Loc {
public static class LocalizationManager { public static string GetTermTranslation(string Term) { return Term; } }
public static class ScriptLocalization { public static string Get(string Term) { return Term; } }
public class Localize : UnityEngine.MonoBehaviour { public string Term { get; set; } }
}
