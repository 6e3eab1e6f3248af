// Stand-in for Unity UI (UnityEngine.UI): the graphics, layout and scroll components that the
// scripts set and read. Nothing is drawn.
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class Graphic : Behaviour
	{
		public Color color = Color.white;
		public Material material;
	}

	public class Image : Graphic
	{
		public Sprite sprite;
		public float fillAmount = 1f;
	}

	public class Text : Graphic
	{
		public string text = string.Empty;
	}

	public class Button : Behaviour { }

	public class CanvasScaler : Behaviour { }

	public class HorizontalLayoutGroup : Behaviour
	{
		public float spacing;
		public RectOffset padding = new RectOffset();
	}

	// The position moves as the host's swipe sets it; the velocity that a swipe leaves behind dies
	// away as Unity's inertia does.
	public class ScrollRect : MonoBehaviour
	{
		public class ScrollRectEvent : UnityEvent<Vector2> { }

		private Vector2 _normalizedPosition;
		public Vector2 velocity;
		public float decelerationRate = 0.135f;
		public ScrollRectEvent onValueChanged = new ScrollRectEvent();

		public Vector2 normalizedPosition
		{
			get { return _normalizedPosition; }
			set
			{
				if (value == _normalizedPosition) return;
				_normalizedPosition = value;
				onValueChanged.Invoke(value);
			}
		}

		public float horizontalNormalizedPosition
		{
			get { return _normalizedPosition.x; }
			set { normalizedPosition = new Vector2(value, _normalizedPosition.y); }
		}

		public void StopMovement() { velocity = Vector2.zero; }

		void Update()
		{
			velocity *= Mathf.Pow(decelerationRate, Time.deltaTime);
			if (velocity.magnitude < 1f) velocity = Vector2.zero;
		}
	}
}
