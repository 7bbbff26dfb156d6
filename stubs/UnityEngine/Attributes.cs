// Stand-ins for Unity's inspector and serialization attributes (markers only).
using System;

namespace UnityEngine
{
	public sealed class SerializeField : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute { }

	public sealed class ExecuteInEditMode : Attribute { }

	public class PropertyAttribute : Attribute { }

	/// <summary>
	/// Header, Space and Range drop their arguments; nothing reads them.
	/// </summary>
	public sealed class HeaderAttribute : PropertyAttribute
	{
		public HeaderAttribute(string header) { }
	}

	public sealed class SpaceAttribute : PropertyAttribute
	{
		public SpaceAttribute(float height) { }
	}

	public sealed class RangeAttribute : PropertyAttribute
	{
		public RangeAttribute(float min, float max) { }
	}
}
