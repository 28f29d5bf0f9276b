/*
 * Turns pixel rectangles in an atlas texture into normalized texture coordinates and pixel sizes,
 * and looks up entries by name. InitAtlasInfo needs m_coordinates, m_width and m_height set first,
 * and must run before GetAtlasIndexFromName, which reads the arrays it allocates.
 */
using UnityEngine;

namespace Overload
{
	public class GameAtlas
	{
		public int m_width = 0;
		public int m_height = 0;
		public AtlasCoord[] m_coordinates;
		
		public int m_num_entries;
		
		public Vector2[] m_left_top;
		public Vector2[] m_right_bottom;
		public Vector2[] m_sprite_size;
		public string[] m_names; //sprite names
		
		public GameAtlas()
		{
		} 

		public void InitAtlasInfo()
		{
			m_num_entries = m_coordinates.Length;

			m_left_top = new Vector2[m_num_entries];
			m_right_bottom = new Vector2[m_num_entries];
			m_sprite_size = new Vector2[m_num_entries];
			m_names = new string[m_num_entries];
			
			for(int i = 0; i < m_num_entries; i++)
			{
				//x for left-side is correct, but y is flipped
				m_left_top[i].x = (float)m_coordinates[i].left / (float)m_width;
				// Pixel tops count down from the image top while texture y counts up, so with
				// height 256 and top 64, y is 1 - 0.25 = 0.75.
				m_left_top[i].y = 1f - (float)(m_coordinates[i].top) / (float)m_height;
				
				//x & y are correct on right-side
				m_right_bottom[i].x = (float)(m_coordinates[i].width + m_coordinates[i].left) / (float)m_width;
				m_right_bottom[i].y = 1f - (float)(m_coordinates[i].height + m_coordinates[i].top) / (float)m_height;
				
				m_sprite_size[i].x = m_coordinates[i].width;
				m_sprite_size[i].y = m_coordinates[i].height;
			}
		}
	
		public int GetAtlasIndexFromName(string s)
		{
			// Returns the first matching index, or -1 when no name matches.
			int index = -1;
			
			for(int i = 0; i < m_num_entries; i++)
			{
				if(s == m_names[i])
				{
					index = i;
					break;
				}
			}
			
			return index;
		}
	}
}
