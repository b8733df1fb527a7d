/*
 * Groups the shape, theme, animation, general and shadow settings into one object graph for JSON.
 */
namespace RadialMenu.Application.Serialization.Models
{
	public class SerializableApplicationSettings
	{
		/// <summary>
		/// Each section starts as a new instance, so a freshly built object has no null sections.
		/// </summary>
		public SerializableShapeConfig Shape { get; set; } = new SerializableShapeConfig();
		public SerializableThemeConfig Theme { get; set; } = new SerializableThemeConfig();
		public SerializableAnimationConfig Animation { get; set; } = new SerializableAnimationConfig();
		public SerializableGeneralConfig General { get; set; } = new SerializableGeneralConfig();
		public SerializableShadowConfig Shadow { get; set; } = new SerializableShadowConfig();
	}
}
