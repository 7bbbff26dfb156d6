// Stands in for Unity's UnityEngine.Assertions and UnityEngine.SocialPlatforms namespaces, which src names only in
// using directives: one internal placeholder each, since C# rejects a using of a namespace that does not exist.
namespace UnityEngine.Assertions
{
	internal static class Placeholder { }
}

namespace UnityEngine.SocialPlatforms
{
	internal static class Placeholder { }
}
