// Stand-in for UnityEngine (Unity is not on this machine): keyboard, mouse, buttons and axes.
// The host sets what is held for the next frame through Engine.Input (SetButton, SetAxis, PressKey);
// Engine.RunFrame latches it: held this frame and not the last one means "Down". Nothing moves or
// presses the mouse here: it stays at (0, 0) with no button held.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>What the player holds during this frame (set by the host through Engine.Input).</summary>
	public static class Input
	{
		internal sealed class State
		{
			internal readonly HashSet<string> buttons = new HashSet<string>();
			internal readonly Dictionary<string, float> axes = new Dictionary<string, float>();
			internal readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
			internal readonly HashSet<int> mouseButtons = new HashSet<int>();
			internal Vector3 mousePosition;
		}

		internal static State next = new State();
		static State current = new State();
		static State previous = new State();

		internal static void Latch()
		{
			previous = current;
			current = next;
			next = new State();
		}

		internal static void Reset()
		{
			next = new State();
			current = new State();
			previous = new State();
		}

		public static bool simulateMouseWithTouches { get; set; } = true;

		public static Vector3 mousePosition
		{
			get { return current.mousePosition; }
		}

		public static int touchCount
		{
			get { return 0; }
		}

		public static bool anyKey
		{
			get { return current.keys.Count > 0 || current.buttons.Count > 0 || current.mouseButtons.Count > 0; }
		}

		public static bool anyKeyDown
		{
			get
			{
				return current.keys.Except(previous.keys).Any() || current.buttons.Except(previous.buttons).Any()
					|| current.mouseButtons.Except(previous.mouseButtons).Any();
			}
		}

		public static float GetAxisRaw(string axisName)
		{
			float value;
			return current.axes.TryGetValue(axisName, out value) ? value : 0f;
		}

		public static bool GetButton(string buttonName)
		{
			return current.buttons.Contains(buttonName);
		}

		public static bool GetButtonDown(string buttonName)
		{
			return current.buttons.Contains(buttonName) && !previous.buttons.Contains(buttonName);
		}

		public static bool GetKey(KeyCode key)
		{
			return current.keys.Contains(key);
		}

		public static bool GetKeyDown(KeyCode key)
		{
			return current.keys.Contains(key) && !previous.keys.Contains(key);
		}

		public static bool GetMouseButton(int button)
		{
			return current.mouseButtons.Contains(button);
		}

		public static bool GetMouseButtonDown(int button)
		{
			return current.mouseButtons.Contains(button) && !previous.mouseButtons.Contains(button);
		}
	}
}
