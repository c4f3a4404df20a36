// Stands in for TextMesh Pro (TMPro): text, input field and dropdown without a renderer
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
	public class TextMeshProUGUI : Graphic
	{
		[field: SerializeField] public string text { get; set; } = "";
	}

	public class TMP_InputField : Selectable
	{
		/// <summary>
		/// Setting text here raises no event, unlike TMP_InputField, whose text setter raises
		/// onValueChanged.
		/// </summary>
		[field: SerializeField] public string text { get; set; } = "";
		public UnityEvent<string> onEndEdit { get; } = new UnityEvent<string>();
	}

	public class TMP_Dropdown : Selectable
	{
		public class OptionData
		{
			public OptionData(string text)
			{
				this.text = text;
			}

			public string text { get; set; }
		}

		[SerializeField] private int m_Value;

		public List<OptionData> options { get; set; } = new List<OptionData>();
		public UnityEvent<int> onValueChanged { get; } = new UnityEvent<int>();

		public int value
		{
			get { return m_Value; }
			set
			{
				// The stub clamps before comparing, so a value that clamps to the current index
				// changes nothing and sends no event. Real TMP_Dropdown compares the raw value
				// before clamping, and it also refreshes its caption text, which this stub never
				// does.
				var clamped = Math.Clamp(value, 0, Math.Max(options.Count - 1, 0));
				if (options.Count > 0 && clamped != m_Value)
				{
					m_Value = clamped;
					onValueChanged.Invoke(clamped);
				}
			}
		}

		public void AddOptions(List<string> texts)
		{
			foreach (var text in texts)
			{
				options.Add(new OptionData(text));
			}
		}

		public void ClearOptions()
		{
			options.Clear();
			m_Value = 0;
		}
	}
}
