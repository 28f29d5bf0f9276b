using UnityEngine;

namespace Overload
{
	public class FontInfo
	{
		public const int NUM_CHARS = 256;

		public int char_res_w;			// size of the font sheet in pixels
		public int char_res_h;
		public int char_height;			// line height in pixels
		public int char_base;			// baseline, from the top of the line
		public CharacterInfo[] char_infos = new CharacterInfo[NUM_CHARS];

		// Per character code, in text units (see InitTextUVs) and atlas UVs
		public Vector2[] text_offset = new Vector2[NUM_CHARS];
		public Vector2[] text_width_height = new Vector2[NUM_CHARS];
		public Vector2[] text_left_top = new Vector2[NUM_CHARS];
		public Vector2[] text_right_bottom = new Vector2[NUM_CHARS];
		public float[] text_advance = new float[NUM_CHARS];

		/// <summary>
		/// The font sheet fills the atlas entry atlas_index, so glyph pixels are scaled by the
		/// entry's size over char_res_w/h and shifted by its corner. UVs follow GameAtlas: v is
		/// flipped, so left_top.y is the larger value. Metrics are in units of half the baseline
		/// height (57 pixels for base 114); with these, the STRING_OFFSETY nudge of the string
		/// drawers puts the middle of a mixed-case line on the pen.
		/// </summary>
		public void InitTextUVs(GameAtlas atlas, int atlas_index)
		{
			AtlasCoord ac = atlas.m_coordinates[atlas_index];
			float sx = (float)ac.width / (float)char_res_w;
			float sy = (float)ac.height / (float)char_res_h;
			float unit = 2f / char_base;

			for (int i = 0; i < NUM_CHARS; i++)
			{
				CharacterInfo ci = char_infos[i];

				text_offset[i].x = ci.xoffset * unit;
				text_offset[i].y = ci.yoffset * unit;
				text_width_height[i].x = ci.width * unit;
				text_width_height[i].y = ci.height * unit;
				text_advance[i] = ci.xadvance * unit;

				text_left_top[i].x = (ac.left + ci.x * sx) / atlas.m_width;
				text_left_top[i].y = 1f - (ac.top + ci.y * sy) / atlas.m_height;
				text_right_bottom[i].x = (ac.left + (ci.x + ci.width) * sx) / atlas.m_width;
				text_right_bottom[i].y = 1f - (ac.top + (ci.y + ci.height) * sy) / atlas.m_height;
			}
		}
	}
}
