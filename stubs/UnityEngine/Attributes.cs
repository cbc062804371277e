// Engine stand-in (not the real engine): the attributes scripts put on their classes and fields.
using System;

namespace UnityEngine
{
	public sealed partial class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed partial class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed partial class RequireComponent : Attribute
	{
		public Type m_Type0, m_Type1, m_Type2;
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
		public RequireComponent(Type requiredComponent, Type requiredComponent2) : this(requiredComponent) { m_Type1 = requiredComponent2; }
		public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3) : this(requiredComponent, requiredComponent2) { m_Type2 = requiredComponent3; }
	}
	[AttributeUsage(AttributeTargets.Class)]
	public sealed partial class AddComponentMenu : Attribute
	{
		public AddComponentMenu(string menuName) { componentMenu = menuName; }
		public AddComponentMenu(string menuName, int order) : this(menuName) { componentOrder = order; }
		public string componentMenu { get; private set; }
		public int componentOrder { get; private set; }
	}
	[AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
	public sealed partial class ContextMenu : Attribute
	{
		public readonly string menuItem;
		public ContextMenu(string itemName) { menuItem = itemName; }
		/// <summary>
		/// The isValidateFunction flag is dropped here; Unity's ContextMenu keeps it in a validate
		/// field, which marks the method as the check that enables or disables the menu item.
		/// </summary>
		public ContextMenu(string itemName, bool isValidateFunction) : this(itemName) { }
		/// <summary>
		/// The flag and the priority are both dropped here; Unity keeps them in its validate and
		/// priority fields.
		/// </summary>
		public ContextMenu(string itemName, bool isValidateFunction, int priority) : this(itemName) { }
	}
	public abstract partial class PropertyAttribute : Attribute { public int order { get; set; } }
	[AttributeUsage(AttributeTargets.Field)]
	public sealed partial class RangeAttribute : PropertyAttribute
	{
		public readonly float min, max;
		public RangeAttribute(float min, float max) { this.min = min; this.max = max; }
	}
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public partial class SpaceAttribute : PropertyAttribute
	{
		public readonly float height;
		public SpaceAttribute() { height = 8f; }
		public SpaceAttribute(float height) { this.height = height; }
	}
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public partial class HeaderAttribute : PropertyAttribute
	{
		public readonly string header;
		public HeaderAttribute(string header) { this.header = header; }
	}
	[AttributeUsage(AttributeTargets.Field)]
	public partial class TooltipAttribute : PropertyAttribute
	{
		public readonly string tooltip;
		public TooltipAttribute(string tooltip) { this.tooltip = tooltip; }
	}
	[AttributeUsage(AttributeTargets.Field)]
	public sealed partial class MultilineAttribute : PropertyAttribute
	{
		public readonly int lines;
		public MultilineAttribute() { lines = 3; }
		public MultilineAttribute(int lines) { this.lines = lines; }
	}
	[AttributeUsage(AttributeTargets.Field)]
	public sealed partial class TextAreaAttribute : PropertyAttribute
	{
		public readonly int minLines, maxLines;
		public TextAreaAttribute() { minLines = 3; maxLines = 3; }
		public TextAreaAttribute(int minLines, int maxLines) { this.minLines = minLines; this.maxLines = maxLines; }
	}
	[AttributeUsage(AttributeTargets.Class)] public sealed partial class ExecuteInEditMode : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public sealed partial class DisallowMultipleComponent : Attribute { }
}
