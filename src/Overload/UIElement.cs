using UnityEngine;

namespace Overload
{
	// One pooled UI element (menu, popup, HUD); the UIManager owns MAX_ELEMENTS of them
	public class UIElement
	{
		public UIManager uim;
		public bool m_alive = false;
		public UIElementType m_type;
		public Vector2 m_position;
		public int m_sort;						// lower sort values are drawn first (underneath)
		public string m_message = "";
		public string m_header = "";
		public float m_time;					// seconds left to live; <= 0 at creation means until destroyed

		public UIElement(UIManager ui)
		{
			uim = ui;
		}

		public void Init(Vector2 pos, int sort, UIElementType type, string msg, string header, float time)
		{
			m_alive = true;
			m_position = pos;
			m_sort = sort;
			m_type = type;
			m_message = msg;
			m_header = header;
			m_time = time;
		}

		public void Update()
		{
			// Timed elements count down in UI time, so they also expire while the game is paused
			if (m_time > 0f)
			{
				m_time -= RUtility.FRAMETIME_UI;
				if (m_time <= 0f)
				{
					m_alive = false;
				}
			}
		}

		// Each element type's drawing comes with the menus; UIManager.Draw calls this in sort order
		public void Draw()
		{
		}
	}
}
