//Stand-in for the Unity engine: 2D physics, the camera, and plain stand-ins for what renders, animates or plays sound
using System;

namespace UnityEngine
{
	public class Rigidbody2D : Component
	{
		public bool simulated = true;
		public Vector2 velocity;
		public float gravityScale = 1;
	}

	//A trigger box: size times the object's |localScale|, around its position
	public class Collider2D : Behaviour
	{
		public Vector2 size = new Vector2(1, 1);

		internal bool Overlaps(Collider2D other)
		{
			Vector3 p = transform.position, q = other.transform.position;
			Vector3 s = transform.localScale, t = other.transform.localScale;
			return Math.Abs(p.x - q.x) * 2 < size.x * Math.Abs(s.x) + other.size.x * Math.Abs(t.x)
				&& Math.Abs(p.y - q.y) * 2 < size.y * Math.Abs(s.y) + other.size.y * Math.Abs(t.y);
		}
	}

	public class BoxCollider2D : Collider2D { }

	public class PolygonCollider2D : Collider2D { }

	public class Camera : Behaviour
	{
		public float aspect = 16f / 9f;
		public float orthographicSize = 5;

		//The active camera tagged MainCamera
		public static Camera main
		{
			get
			{
				GameObject[] cameras = GameObject.FindGameObjectsWithTag("MainCamera");
				return cameras.Length > 0 ? cameras[0].GetComponent<Camera>() : null;
			}
		}
	}

	public class Sprite : Object { }

	public class Texture : Object { }

	public class SpriteRenderer : Component
	{
		public Sprite sprite;
		public Color color = new Color(1, 1, 1);
		public string sortingLayerName = "Default";
	}

	public class Animator : Behaviour { }

	public class AudioSource : Behaviour
	{
		public void Play() { }
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class RequireComponent : Attribute
	{
		public RequireComponent(Type type) { }
	}

	public class TextAreaAttribute : Attribute
	{
		public TextAreaAttribute(int minLines, int maxLines) { }
	}
}
