//Stand-in for the Unity engine's UI: a text and a button, drawn by no one
namespace UnityEngine.UI
{
	public class Text : Component
	{
		public string text = "";
		public Color color = new Color(0.2f, 0.2f, 0.2f);
	}

	public class Button : Component { }
}
