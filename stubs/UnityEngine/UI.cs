// Stand-in for Unity (not here): the UI components, UnityEvent, the EventSystem and scene loading.
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	public class UnityEvent
	{
		readonly List<UnityAction> listeners = new List<UnityAction>();

		public void AddListener(UnityAction call)
		{
			listeners.Add(call);
		}

		public void Invoke()
		{
			foreach (UnityAction call in listeners.ToArray())
				call();
		}
	}
}

namespace UnityEngine.UI
{
	public class Text : Behaviour
	{
		public string text = "";
	}

	public class Image : Behaviour
	{
		public Sprite sprite;
		public Color color = Color.white;
	}

	public class Button : Behaviour
	{
		public bool interactable = true;
		public Events.UnityEvent onClick = new Events.UnityEvent();
	}
}

namespace UnityEngine.EventSystems
{
	public class EventSystem : Behaviour
	{
		public int pixelDragThreshold = 10;
	}
}

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		/// <summary>Loads at the end of the frame.</summary>
		public static void LoadScene(string sceneName)
		{
			Host.pendingScene = sceneName;
		}
	}
}
