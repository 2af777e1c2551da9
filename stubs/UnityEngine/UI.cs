// Stand-in for Unity's UI (UnityEngine.UI), events (UnityEngine.Events) and event system
// (UnityEngine.EventSystems): the elements hold their values and UnityEvent.Invoke calls its
// listeners. No layout, drawing or pointer input: a tap is made by calling what the element
// would call (button.onClick.Invoke(), a pointer handler).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

	public enum UnityEventCallState { Off, RuntimeOnly = 2 }

	[Serializable]
	public abstract class UnityEventBase
	{
		/// <summary>A copy for an instantiated object: listeners on the copied tree call the copies.</summary>
		internal UnityEventBase CloneFor(Func<object, object> remap)
		{
			var copy = (UnityEventBase)MemberwiseClone();
			System.Reflection.FieldInfo field = null;
			for (var t = GetType(); field == null; t = t.BaseType)
				field = t.GetField("m_calls", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
			var calls = (System.Collections.IList)field.GetValue(this);
			var list = (System.Collections.IList)Activator.CreateInstance(calls.GetType());
			foreach (Delegate d in calls)
			{
				var target = d.Target == null ? null : remap(d.Target);
				list.Add(ReferenceEquals(target, d.Target) ? d : Delegate.CreateDelegate(d.GetType(), target, d.Method));
			}
			field.SetValue(copy, list);
			return copy;
		}

		public int GetPersistentEventCount() { return 0; }
		public void SetPersistentListenerState(int index, UnityEventCallState state) { }
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		readonly List<UnityAction> m_calls = new List<UnityAction>();
		public void AddListener(UnityAction call) { m_calls.Add(call); }
		public void RemoveListener(UnityAction call) { m_calls.Remove(call); }
		public void Invoke() { foreach (var c in m_calls.ToArray()) c(); }
	}

	[Serializable]
	public abstract class UnityEvent<T0> : UnityEventBase
	{
		readonly List<UnityAction<T0>> m_calls = new List<UnityAction<T0>>();
		public void AddListener(UnityAction<T0> call) { m_calls.Add(call); }
		public void RemoveListener(UnityAction<T0> call) { m_calls.Remove(call); }
		public void Invoke(T0 arg0) { foreach (var c in m_calls.ToArray()) c(arg0); }
	}

	[Serializable]
	public abstract class UnityEvent<T0, T1> : UnityEventBase
	{
		readonly List<UnityAction<T0, T1>> m_calls = new List<UnityAction<T0, T1>>();
		public void AddListener(UnityAction<T0, T1> call) { m_calls.Add(call); }
		public void RemoveListener(UnityAction<T0, T1> call) { m_calls.Remove(call); }
		public void Invoke(T0 arg0, T1 arg1) { foreach (var c in m_calls.ToArray()) c(arg0, arg1); }
	}
}

namespace UnityEngine.EventSystems
{
	public class UIBehaviour : MonoBehaviour
	{
		protected virtual void Awake() { }
		protected virtual void OnEnable() { }
		protected virtual void Start() { }
		protected virtual void OnDisable() { }
		protected virtual void OnDestroy() { }
		protected virtual void Reset() { }
		public virtual bool IsActive() { return isActiveAndEnabled; }
	}

	public class BaseEventData
	{
		public BaseEventData(EventSystem eventSystem) { }
		public bool used { get; private set; }
		public void Reset() { used = false; }
	}

	public struct RaycastResult
	{
		public GameObject gameObject;
		public BaseRaycaster module;
		public float distance, index;
		public int depth, sortingLayer, sortingOrder;
		public Vector2 screenPosition;
	}

	public class PointerEventData : BaseEventData
	{
		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
		public Vector2 position { get; set; }
	}

	public interface IEventSystemHandler { }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
	public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
	public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
	public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
	public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
	public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
	public interface IInitializePotentialDragHandler : IEventSystemHandler { void OnInitializePotentialDrag(PointerEventData eventData); }
	public interface IScrollHandler : IEventSystemHandler { void OnScroll(PointerEventData eventData); }
	public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
	public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }
	public interface ISubmitHandler : IEventSystemHandler { void OnSubmit(BaseEventData eventData); }

	public class EventSystem : UIBehaviour
	{
		public static EventSystem current { get; set; }
		protected override void OnEnable() { if (current == null) current = this; }
		protected override void OnDisable() { if (current == this) current = null; }
	}

	public abstract class BaseRaycaster : UIBehaviour
	{
		public abstract void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList);
		public abstract Camera eventCamera { get; }
	}
}

namespace UnityEngine.UI
{
	public struct UIVertex
	{
	}

	public class VertexHelper
	{
		public void Clear() { }
	}

	/// <summary>Holds color and material; raycast is true while active (no geometry).</summary>
	[RequireComponent(typeof(CanvasRenderer))]
	public abstract class Graphic : UIBehaviour
	{
		public virtual Color color { get; set; } = Color.white;
		public bool raycastTarget { get; set; } = true;
		public int depth { get { return 0; } }
		public RectTransform rectTransform { get { return transform as RectTransform; } }
		public Canvas canvas { get { return GetComponentInParent<Canvas>(); } }
		public virtual void SetAllDirty() { SetVerticesDirty(); SetMaterialDirty(); SetLayoutDirty(); }
		public virtual void SetVerticesDirty() { }
		public virtual void SetMaterialDirty() { }
		public virtual void SetLayoutDirty() { }
		public virtual bool Raycast(Vector2 sp, Camera eventCamera) { return isActiveAndEnabled; }
		[Obsolete] protected virtual void OnFillVBO(List<UIVertex> vbo) { }
		[Obsolete] protected virtual void OnPopulateMesh(Mesh m) { }
		protected virtual void OnPopulateMesh(VertexHelper vh) { }
	}

	public abstract class MaskableGraphic : Graphic
	{
	}

	public class Text : MaskableGraphic
	{
		string m_text = "";
		public virtual string text { get { return m_text; } set { m_text = value ?? ""; } }
	}

	public class Image : MaskableGraphic
	{
		public Sprite sprite { get; set; }
		public Sprite overrideSprite { get { return m_override ?? sprite; } set { m_override = value; } }
		Sprite m_override;
		public float fillAmount { get; set; } = 1f;
	}

	public class RawImage : MaskableGraphic
	{
		public Rect uvRect { get; set; } = new Rect(0, 0, 1, 1);
	}

	public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
	{
		protected enum SelectionState { Normal, Highlighted, Pressed, Disabled }

		bool m_interactable = true;
		public bool interactable
		{
			get { return m_interactable; }
			set { if (m_interactable == value) return; m_interactable = value; DoStateTransition(currentSelectionState, false); }
		}
		protected SelectionState currentSelectionState { get { return m_interactable ? SelectionState.Normal : SelectionState.Disabled; } }

		public virtual bool IsInteractable() { return m_interactable && isActiveAndEnabled; }
		protected virtual void DoStateTransition(SelectionState state, bool instant) { }
		public virtual void OnPointerDown(PointerEventData eventData) { }
		public virtual void OnPointerUp(PointerEventData eventData) { }
		public virtual void OnPointerEnter(PointerEventData eventData) { }
		public virtual void OnPointerExit(PointerEventData eventData) { }
		public virtual void OnSelect(BaseEventData eventData) { }
		public virtual void OnDeselect(BaseEventData eventData) { }
	}

	public class Button : Selectable, IPointerClickHandler, ISubmitHandler
	{
		[Serializable] public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
		public virtual void OnPointerClick(PointerEventData eventData) { if (IsInteractable()) onClick.Invoke(); }
		public virtual void OnSubmit(BaseEventData eventData) { if (IsInteractable()) onClick.Invoke(); }
	}

	public class ToggleGroup : UIBehaviour
	{
		readonly List<Toggle> m_toggles = new List<Toggle>();
		internal void Register(Toggle t) { if (!m_toggles.Contains(t)) m_toggles.Add(t); }
		internal void Unregister(Toggle t) { m_toggles.Remove(t); }
		public void NotifyToggleOn(Toggle on) { foreach (var t in m_toggles.ToArray()) if (t != on) t.isOn = false; }
		public void SetAllTogglesOff() { foreach (var t in m_toggles.ToArray()) t.isOn = false; }
	}

	public class Toggle : Selectable, IPointerClickHandler, ISubmitHandler
	{
		[Serializable] public class ToggleEvent : UnityEvent<bool> { }
		bool m_isOn;
		ToggleGroup m_group;
		public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();
		public ToggleGroup group
		{
			get { return m_group; }
			set { if (m_group != null) m_group.Unregister(this); m_group = value; if (m_group != null) m_group.Register(this); }
		}
		public bool isOn
		{
			get { return m_isOn; }
			set
			{
				if (m_isOn == value) return;
				m_isOn = value;
				if (value && m_group != null) m_group.NotifyToggleOn(this);
				onValueChanged.Invoke(value);
			}
		}
		public virtual void OnPointerClick(PointerEventData eventData) { if (IsInteractable()) isOn = !isOn; }
		public virtual void OnSubmit(BaseEventData eventData) { if (IsInteractable()) isOn = !isOn; }
	}

	public class InputField : Selectable
	{
		[Serializable] public class OnChangeEvent : UnityEvent<string> { }
		string m_text = "";
		public string text { get { return m_text; } set { m_text = value ?? ""; onValueChanged.Invoke(m_text); } }
		public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
	}

	/// <summary>Holds its scroll position; no dragging or inertia.</summary>
	public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IScrollHandler, IInitializePotentialDragHandler
	{
		[Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }

		Vector2 m_normalizedPosition;
		public RectTransform content { get; set; }
		public ScrollRectEvent onValueChanged { get; set; } = new ScrollRectEvent();
		public Vector2 normalizedPosition
		{
			get { return m_normalizedPosition; }
			set { if (m_normalizedPosition == value) return; m_normalizedPosition = value; onValueChanged.Invoke(value); }
		}
		public float verticalNormalizedPosition { get { return m_normalizedPosition.y; } set { normalizedPosition = new Vector2(m_normalizedPosition.x, value); } }
		protected virtual void LateUpdate() { }
		public virtual void OnBeginDrag(PointerEventData eventData) { }
		public virtual void OnDrag(PointerEventData eventData) { }
		public virtual void OnEndDrag(PointerEventData eventData) { }
		public virtual void OnScroll(PointerEventData data) { }
		public virtual void OnInitializePotentialDrag(PointerEventData eventData) { }
	}

	public class GraphicRaycaster : BaseRaycaster
	{
		public enum BlockingObjects { None, TwoD, ThreeD, All }
		protected LayerMask m_BlockingMask = -1;
		public bool ignoreReversedGraphics { get; set; } = true;
		public BlockingObjects blockingObjects { get; set; }
		public override Camera eventCamera
		{
			get { var c = GetComponent<Canvas>(); return c == null || c.renderMode == RenderMode.ScreenSpaceOverlay ? null : c.worldCamera; }
		}
		public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList) { }
	}

	public class CanvasScaler : UIBehaviour
	{
		public Vector2 referenceResolution { get; set; } = new Vector2(1080, 1920);
		public float matchWidthOrHeight { get; set; }
	}

	public interface ILayoutElement { }
	public class LayoutElement : UIBehaviour, ILayoutElement
	{
		public bool ignoreLayout { get; set; }
		public float minWidth { get; set; } = -1;
		public float minHeight { get; set; } = -1;
	}

	public abstract class LayoutGroup : UIBehaviour, ILayoutElement
	{
	}

	public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
	{
		public float spacing { get; set; }
	}

	public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

	public abstract class BaseMeshEffect : UIBehaviour
	{
	}

	public class Shadow : BaseMeshEffect
	{
		public Color effectColor { get; set; } = new Color(0, 0, 0, 0.5f);
	}

	public class Outline : Shadow { }
}
