// Stands in for Unity's UI package (UnityEngine.UI) and UnityEngine.Events: controls without layout engine or renderer
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	public abstract class UnityEventBase<TAction>
	{
		protected readonly List<TAction> listeners = new List<TAction>();

		public void AddListener(TAction call) { listeners.Add(call); }
		public void RemoveAllListeners() { listeners.Clear(); }
	}

	public class UnityEvent : UnityEventBase<UnityAction>
	{
		public void Invoke()
		{
			foreach (var call in listeners.ToArray())
			{
				call();
			}
		}
	}

	public class UnityEvent<T0> : UnityEventBase<UnityAction<T0>>
	{
		public void Invoke(T0 arg0)
		{
			foreach (var call in listeners.ToArray())
			{
				call(arg0);
			}
		}
	}
}

namespace UnityEngine.UI
{
	public abstract class Graphic : MonoBehaviour
	{
		[field: SerializeField] public Color color { get; set; } = Color.white;
	}

	public class Image : Graphic
	{
		[SerializeField] private float m_FillAmount = 1;

		[field: SerializeField] public Sprite sprite { get; set; }
		[field: SerializeField] public bool preserveAspect { get; set; }
		public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
	}

	public class Selectable : MonoBehaviour
	{
		[field: SerializeField] public bool interactable { get; set; } = true;

		public bool IsInteractable()
		{
			for (var t = transform; t != null; t = t.parent)
			{
				var group = t.GetComponent<CanvasGroup>();
				if (group != null && !group.interactable)
				{
					return false;
				}
			}

			return interactable;
		}
	}

	public class Button : Selectable, IPointerClickHandler
	{
		public class ButtonClickedEvent : UnityEvent
		{
		}

		public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();

		public void OnPointerClick(PointerEventData eventData)
		{
			// Any click fires onClick here, since this pointer data carries no button, unlike
			// Unity, which reacts only to the left button.
			if (gameObject.activeInHierarchy && enabled && IsInteractable())
			{
				onClick.Invoke();
			}
		}
	}

	public class Slider : Selectable
	{
		[SerializeField] private float m_Value;

		[field: SerializeField] public float minValue { get; set; }
		[field: SerializeField] public float maxValue { get; set; } = 1;
		public UnityEvent<float> onValueChanged { get; } = new UnityEvent<float>();

		public float value
		{
			get { return m_Value; }
			set
			{
				var clamped = Mathf.Clamp(value, minValue, maxValue);
				if (clamped != m_Value)
				{
					m_Value = clamped;
					onValueChanged.Invoke(clamped);
				}
			}
		}
	}

	public class Toggle : Selectable
	{
		[SerializeField] private bool m_IsOn;

		public UnityEvent<bool> onValueChanged { get; } = new UnityEvent<bool>();

		public bool isOn
		{
			get { return m_IsOn; }
			set
			{
				if (value != m_IsOn)
				{
					m_IsOn = value;
					onValueChanged.Invoke(value);
				}
			}
		}
	}

	public class ScrollRect : MonoBehaviour
	{
		/// <summary>
		/// This value is only stored here, unlike Unity, which clamps it and moves the content to
		/// match.
		/// </summary>
		public float horizontalNormalizedPosition { get; set; }
	}

	public abstract class LayoutGroup : MonoBehaviour
	{
		[field: SerializeField] public RectOffset padding { get; set; } = new RectOffset();
		[field: SerializeField] public TextAnchor childAlignment { get; set; }
	}

	public class GridLayoutGroup : LayoutGroup
	{
		public enum Corner { UpperLeft }
		public enum Axis { Vertical }
		public enum Constraint { FixedRowCount }

		[field: SerializeField] public Vector2 cellSize { get; set; }
		[field: SerializeField] public Vector2 spacing { get; set; }
		[field: SerializeField] public Corner startCorner { get; set; }
		[field: SerializeField] public Axis startAxis { get; set; }
		[field: SerializeField] public Constraint constraint { get; set; }
	}

	public class VerticalLayoutGroup : LayoutGroup
	{
		[field: SerializeField] public float spacing { get; set; }
	}
}
