// Stand-in for Unity's UI: the members the game reaches on Text, Image, Button and CanvasGroup.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class CanvasGroup : Behaviour
	{
		[field: SerializeField] public bool blocksRaycasts { get; set; } = true;
	}
}

namespace UnityEngine.Events
{
	/// <summary>A call set up in the scene, as the OnClick list of Unity's inspector holds it:
	/// a target, a method name and at most one argument. A clone's calls point at the clone.</summary>
	[Serializable]
	public class PersistentCall
	{
		public Object target;
		public string methodName;
		public object argument;
	}

	public class UnityEvent
	{
		public List<PersistentCall> persistentCalls = new List<PersistentCall>();
		readonly List<Action> listeners = new List<Action>();

		public void AddListener(Action call) => listeners.Add(call);

		public void Invoke()
		{
			foreach (var call in persistentCalls.ToArray())
			{
				if (call.target == null) continue;
				var m = call.target.GetType().GetMethod(call.methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				var args = m.GetParameters().Length == 1 ? new[] { call.argument } : null;
				try { m.Invoke(call.target, args); }
				catch (TargetInvocationException e) { Runtime.Error(e.InnerException); }
			}
			foreach (var call in listeners.ToArray()) call();
		}
	}
}

namespace UnityEngine.UI
{
	public class Graphic : Behaviour { }

	public class Text : Graphic
	{
		[field: SerializeField] public string text { get; set; }
	}

	public class Image : Graphic
	{
		[SerializeField] float fill = 1f;
		[field: SerializeField] public Sprite sprite { get; set; }

		/// <summary>Clamped to 0..1, as Unity's Image does.</summary>
		public float fillAmount { get => fill; set => fill = Mathf.Clamp01(value); }

		/// <summary>Sizes the image to its sprite; there is no layout to change here.</summary>
		public void SetNativeSize() { }
	}

	public class Button : Behaviour
	{
		[Serializable]
		public class ButtonClickedEvent : Events.UnityEvent { }

		[field: SerializeField] public bool interactable { get; set; } = true;
		public ButtonClickedEvent onClick = new ButtonClickedEvent();
	}
}
