/*
 * Drives the game as a text console on standard input. Main registers the scenes, starts loading
 * the splash scene, then reads one command per line until quit, end of input or Host's quit
 * request. Command dispatches look, click, drag, set and wait, and most of them then advance the
 * game at 30 frames per simulated second. Objects are addressed by slash-separated name paths with
 * an optional [n] index, matched against the active objects of every loaded scene. Look prints
 * that tree with a summary of each object's UI state.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using RoadTrip2017.MiniGames.BlockSlide;
using RoadTrip2017.MiniGames.Mahjong;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
	public static void Main()
	{
		Scenes.Register();
		SceneManager.LoadSceneAsync("splash");
		// Runs 30 frames before the first command so the splash load can progress.
		Run(1);
		string line;
		// The loop ends on a quit request, at end of input (ReadLine returns null), or on a
		// trimmed "quit" line.
		while (!Host.QuitRequested && (line = Console.ReadLine()) != null && line.Trim() != "quit")
		{
			string output = null;
			try
			{
				output = Command(line.Trim());
			}
			catch (Exception e)
			{
				// as Unity's event system does, a handler's exception is logged and the game goes on
				Debug.LogError(e);
				// A failed command still advances one second, as a successful one does inside
				// Command, so the game keeps moving.
				Run(1);
			}
			if (output != null)
			{
				// Guarantees each reply ends in a newline; Look's text already does, so it gets no
				// extra blank line.
				Console.Write(output.EndsWith("\n") ? output : output + "\n");
			}
		}
	}

	public static string Command(string line)
	{
		var verb = line.Split(' ')[0];
		var rest = line.Substring(verb.Length).Trim();
		// Because the split point is the last space, drag names may contain spaces: "drag Block 2
		// left" gives name "Block 2" and direction "left". last > 0 needs at least two words.
		var last = rest.LastIndexOf(' ');
		float seconds;
		string output = null;
		// "look" with an argument is not matched and falls through to the unknown-command reply.
		if (verb == "look" && rest == "")
		{
			output = Look();
		}
		else if (verb == "click")
		{
			output = Click(rest) ? null : "cannot click " + rest;
		}
		else if (verb == "drag" && last > 0)
		{
			output = Drag(rest.Substring(0, last), rest.Substring(last + 1)) ? null : "cannot drag " + rest;
		}
		else if (verb == "set")
		{
			output = Set(rest) ? null : "cannot set " + rest;
		}
		else if (verb == "wait" && float.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
		{
			Run(seconds);
			return null;
		}
		else if (line != "")
		{
			return "unknown command: " + line;
		}
		// Every recognised command and an empty line advance 30 frames, so their effects appear
		// before the reply is printed.
		Run(1);
		return output;
	}

	public static void Run(float seconds)
	{
		// Rounds up: seconds 0.05 gives 1.5, so two frames run; zero or a negative value runs
		// none.
		for (var i = 0; i < seconds * 30 && !Host.QuitRequested; i++)
		{
			Host.Frame();
		}
	}

	public static IEnumerable<GameObject> All()
	{
		for (var i = 0; i < SceneManager.sceneCount; i++)
		{
			foreach (var go in SceneManager.GetSceneAt(i).GetRootGameObjects().SelectMany(Walk))
			{
				yield return go;
			}
		}
	}

	static IEnumerable<GameObject> Walk(GameObject go)
	{
		// Unity's null comparison also catches destroyed objects. An inactive object is skipped
		// together with its whole subtree.
		if (go == null || !go.activeSelf)
		{
			return Enumerable.Empty<GameObject>();
		}
		var children = Enumerable.Range(0, go.transform.childCount).Select(i => go.transform.GetChild(i).gameObject);
		// Yields in pre-order: the object first, then each child's subtree in child order.
		return new[] { go }.Concat(children.ToList().SelectMany(Walk));
	}

	public static GameObject Find(string name)
	{
		var index = 0;
		// A trailing [n] picks the n-th match counting from zero. "exit[1]" skips the first object
		// matching "exit" and returns the second; FirstOrDefault gives null when there are fewer
		// matches.
		var match = Regex.Match(name, @"^(.*)\[(\d+)\]$");
		if (match.Success)
		{
			name = match.Groups[1].Value;
			index = int.Parse(match.Groups[2].Value);
		}
		var path = name.Split('/');
		return All().Where(go => Matches(go.transform, path)).Skip(index).FirstOrDefault();
	}

	/// <summary>
	/// The comparison runs from the last segment upward through the parents, so a path only has to
	/// match the object's nearest ancestors, not reach the root. "grid/exit" matches any exit whose
	/// parent is grid.
	/// </summary>
	static bool Matches(Transform t, string[] path)
	{
		for (var i = path.Length - 1; i >= 0; i--, t = t.parent)
		{
			// The "(Clone)" suffix lets the bare prefab name find instantiated copies.
			if (t == null || (t.name != path[i] && t.name != path[i] + "(Clone)"))
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// A non-interactable CanvasGroup on the object or on any ancestor blocks it.
	/// </summary>
	static bool Blocked(GameObject go)
	{
		for (var t = go.transform; t != null; t = t.parent)
		{
			var group = t.GetComponent<CanvasGroup>();
			if (group != null && !group.interactable)
			{
				return true;
			}
		}
		return false;
	}

	public static bool Click(string name)
	{
		var go = Find(name);
		var button = go == null ? null : go.GetComponent<Button>();
		var handler = go == null ? null : go.GetComponent<IPointerClickHandler>();
		// Buttons always receive the click, because Button ignores it itself when not
		// interactable. The return reports IsInteractable, which already reflects canvas groups,
		// so a disabled button answers "cannot click".
		if (button != null)
		{
			var usable = button.IsInteractable();
			button.OnPointerClick(new PointerEventData());
			return usable;
		}
		if (handler == null || Blocked(go))
		{
			return false;
		}
		// Other handlers are called only when unblocked, with the pointer at the object's world
		// position.
		handler.OnPointerClick(new PointerEventData { position = go.transform.position });
		return true;
	}

	public static bool Drag(string name, string direction)
	{
		var go = Find(name);
		// Any word other than left, right, up or down becomes zero, which makes the drag fail.
		var delta = direction == "left" ? Vector2.left : direction == "right" ? Vector2.right : direction == "up" ? Vector2.up : direction == "down" ? Vector2.down : Vector2.zero;
		var handler = go == null ? null : go.GetComponent<IDragHandler>();
		if (handler == null || delta == Vector2.zero || Blocked(go))
		{
			return false;
		}
		// The drag is 100 units long. Begin sees the start point, and the position is then moved
		// by delta, so drag and end see the end point: "right" from (200,50) ends at (300,50).
		var data = new PointerEventData { delta = delta * 100, position = go.transform.position };
		var begin = go.GetComponent<IBeginDragHandler>();
		if (begin != null)
		{
			begin.OnBeginDrag(data);
		}
		data.position += data.delta;
		handler.OnDrag(data);
		var end = go.GetComponent<IEndDragHandler>();
		if (end != null)
		{
			end.OnEndDrag(data);
		}
		return true;
	}

	static bool Set(string rest)
	{
		// Names may contain spaces, so each space is tried in turn as the split point. The
		// shortest prefix that names an existing object wins and the rest is the value. For "set
		// Volume Slider 0.5", "Volume" finds nothing, then "Volume Slider" is found with value
		// "0.5".
		for (var i = rest.IndexOf(' '); i > 0; i = rest.IndexOf(' ', i + 1))
		{
			if (Find(rest.Substring(0, i)) != null)
			{
				return Set(rest.Substring(0, i), rest.Substring(i + 1));
			}
		}
		return false;
	}

	public static bool Set(string name, string value)
	{
		var go = Find(name);
		var control = go == null ? null : go.GetComponent<Selectable>();
		float number;
		// Only an interactable Selectable can be set.
		if (control == null || !control.IsInteractable())
		{
			return false;
		}
		// The value must suit the control. A slider takes an invariant float, a toggle takes on or
		// off, and a dropdown takes an index below its option count. A text input sets its text
		// and then raises onEndEdit as if editing had finished. Any mismatch returns false.
		if (control is Slider && float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
		{
			((Slider)control).value = number;
		}
		else if (control is Toggle && (value == "on" || value == "off"))
		{
			((Toggle)control).isOn = value == "on";
		}
		else if (control is TMP_InputField)
		{
			((TMP_InputField)control).text = value;
			((TMP_InputField)control).onEndEdit.Invoke(value);
		}
		else if (control is TMP_Dropdown && int.TryParse(value, out var choice) && choice >= 0 && choice < ((TMP_Dropdown)control).options.Count)
		{
			((TMP_Dropdown)control).value = choice;
		}
		else
		{
			return false;
		}
		return true;
	}

	public static string Look()
	{
		var screen = new StringBuilder();
		for (var i = 0; i < SceneManager.sceneCount; i++)
		{
			var scene = SceneManager.GetSceneAt(i);
			screen.Append('[').Append(scene.name).Append("]\n");
			foreach (var go in scene.GetRootGameObjects().SelectMany(Walk))
			{
				var depth = 0;
				for (var t = go.transform.parent; t != null; t = t.parent)
				{
					depth++;
				}
				// Indentation is two spaces per ancestor plus one: a root gets one space and its
				// child three.
				screen.Append(' ', depth * 2 + 1).Append(go.name).Append(Describe(go)).Append('\n');
			}
		}
		return screen.ToString();
	}

	/// <summary>
	/// Joins the summaries of the components the object has. A button with label text gives ":
	/// \"Play\", button".
	/// </summary>
	static string Describe(GameObject go)
	{
		var parts = new List<string>();
		var text = go.GetComponent<TextMeshProUGUI>();
		var button = go.GetComponent<Button>();
		var slider = go.GetComponent<Slider>();
		var toggle = go.GetComponent<Toggle>();
		var input = go.GetComponent<TMP_InputField>();
		var dropdown = go.GetComponent<TMP_Dropdown>();
		var image = go.GetComponent<Image>();
		var sprite = go.GetComponent<SpriteRenderer>();
		var group = go.GetComponent<CanvasGroup>();
		if (text != null)
		{
			parts.Add("\"" + text.text.Replace("\n", "\\n") + "\"" + Alpha(text.color.a));
		}
		if (button != null)
		{
			parts.Add(button.IsInteractable() ? "button" : "button disabled");
		}
		if (slider != null)
		{
			parts.Add("slider " + F(slider.value));
		}
		if (toggle != null)
		{
			parts.Add(toggle.isOn ? "on" : "off");
		}
		if (input != null)
		{
			parts.Add("input \"" + input.text + "\"" + (input.IsInteractable() ? "" : " disabled"));
		}
		if (dropdown != null && dropdown.options.Count > 0)
		{
			parts.Add("dropdown " + dropdown.options[dropdown.value].text);
		}
		if (image != null)
		{
			// The hex colour appears only when a channel is below 1. Channels are truncated, so
			// 0.5 prints as 7F and pure white prints nothing.
			var color = image.color.r < 1 || image.color.g < 1 || image.color.b < 1 ? string.Format(" #{0:X2}{1:X2}{2:X2}", (int)(image.color.r * 255), (int)(image.color.g * 255), (int)(image.color.b * 255)) : "";
			parts.Add("image " + Name(image.sprite) + (image.fillAmount < 1 ? " fill " + F(image.fillAmount) : "") + color + Alpha(image.color.a));
		}
		if (sprite != null)
		{
			parts.Add("sprite " + Name(sprite.sprite));
		}
		if (group != null)
		{
			parts.Add("alpha " + F(group.alpha));
		}
		// Positions are printed only for puzzle pieces: blocks, tiles and hint markers.
		if (go.GetComponent<Block>() != null || go.GetComponent<Tile>() != null || go.GetComponent<HintBlock>() != null)
		{
			parts.Add("at " + F(go.transform.position.x) + "," + F(go.transform.position.y));
		}
		return parts.Count == 0 ? "" : ": " + string.Join(", ", parts);
	}

	static string Name(Sprite sprite)
	{
		// A missing sprite prints "-". An unnamed one prints its size, such as 100x100.
		return sprite == null ? "-" : sprite.name != "" ? sprite.name : F(sprite.rect.width) + "x" + F(sprite.rect.height);
	}

	static string Alpha(float alpha)
	{
		return alpha < 1 ? " opacity " + F(alpha) : "";
	}

	static string F(float value)
	{
		// Prints at most two decimals with trailing zeros dropped: 3 prints 3, 0.5 prints 0.5,
		// 0.333 prints 0.33.
		return value.ToString("0.##", CultureInfo.InvariantCulture);
	}
}
