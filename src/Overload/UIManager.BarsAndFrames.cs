/*
 * Appends textured, coloured quads to the UI mesh buffers shared across UIManager. Each quad fills
 * four consecutive entries in m_vertices, m_colors and m_uvs, starting at m_quad_index*4. Its z
 * comes from m_z_offset and its texture coordinates from atlas entry tex_index of m_cur_atlas, and
 * m_quad_index is advanced after each quad. One method draws a single rotated quad showing a
 * central band of its sprite. The others build three-part bars and an eight-part hollow frame by
 * stretching the sprite's centre row or column between caps cut from its halves or quarters. Each
 * method first checks that all its quads fit below m_num_total_quads and otherwise draws nothing;
 * screen y is negated when written, so mesh y grows upward.
 */
using UnityEngine;

namespace Overload
{
	public partial class UIManager
	{
		/// <summary>
		/// Draws one quad turned about position, with half-width scale.x and half-height
		/// scale.y*partial. It samples only a band of the sprite's height centred on its middle, so
		/// partial 1 shows the whole sprite and smaller values show a shrinking central strip at
		/// matching size. flip mirrors that band top to bottom. Only one free slot is needed; with
		/// the buffer full the call does nothing.
		/// </summary>
		public void DrawQuadPartialRotated(Vector2 position, Vector2 scale, float rotation, Color c, float partial, int tex_index, bool flip)
		{
			if(m_quad_index<m_num_total_quads)
			{
				// Mathf.Sin and Mathf.Cos take radians. Each corner below is the local offset
				// (±scale.x, ±scale.y*partial) rotated by -rotation in mesh space; at rotation 0,
				// corner 0 is (position.x-scale.x, -position.y-scale.y*partial).
				float sin=Mathf.Sin(rotation);
				float cos=Mathf.Cos(rotation);
				
				// Corner order used by every quad here: 0 lower-left, 1 upper-left, 2 upper-right,
				// 3 lower-right, in unrotated mesh space where y is the negated screen y.
				int id=m_quad_index*4;

				m_vertices[id+0].x=position.x-cos*scale.x-sin*scale.y*partial;
				m_vertices[id+1].x=position.x-cos*scale.x+sin*scale.y*partial;
				m_vertices[id+2].x=position.x+cos*scale.x+sin*scale.y*partial;
				m_vertices[id+3].x=position.x+cos*scale.x-sin*scale.y*partial;
				
				m_vertices[id+0].y=-position.y-cos*scale.y*partial+sin*scale.x;
				m_vertices[id+1].y=-position.y+cos*scale.y*partial+sin*scale.x;
				m_vertices[id+2].y=-position.y+cos*scale.y*partial-sin*scale.x;
				m_vertices[id+3].y=-position.y-cos*scale.y*partial-sin*scale.x;

				// All four corners share m_z_offset, so every quad from one call lies at one
				// depth.
				m_vertices[id].z=m_vertices[id+1].z=m_vertices[id+2].z=m_vertices[id+3].z=m_z_offset;

				m_colors[id]=m_colors[id+1]=m_colors[id+2]=m_colors[id+3]=c;

				// Both weights are centred on 0.5 and lie partial apart: partial 1 gives 0 and 1,
				// and partial 0.5 gives 0.25 and 0.75. The sampled band therefore stays in
				// proportion to the shortened quad.
				float partial_y_1=RUtility.WeightedAverage(m_cur_atlas.m_left_top[tex_index].y,m_cur_atlas.m_right_bottom[tex_index].y,0.5f-partial*0.5f);
				float partial_y_2=RUtility.WeightedAverage(m_cur_atlas.m_left_top[tex_index].y,m_cur_atlas.m_right_bottom[tex_index].y,0.5f+partial*0.5f);

				// Unflipped, the upper corners 1 and 2 take partial_y_1 and the lower corners take
				// partial_y_2. The flipped branch swaps them while u stays the same.
				if(!flip)
				{
					m_uvs[id].x=m_cur_atlas.m_left_top[tex_index].x;
					m_uvs[id+1].x=m_cur_atlas.m_left_top[tex_index].x;
					m_uvs[id+2].x=m_cur_atlas.m_right_bottom[tex_index].x;
					m_uvs[id+3].x=m_cur_atlas.m_right_bottom[tex_index].x;
					
					m_uvs[id+2].y=partial_y_1;
					m_uvs[id+3].y=partial_y_2;
					m_uvs[id+0].y=partial_y_2;
					m_uvs[id+1].y=partial_y_1;
				}
				else
				{
					m_uvs[id].x=m_cur_atlas.m_left_top[tex_index].x;
					m_uvs[id+1].x=m_cur_atlas.m_left_top[tex_index].x;
					m_uvs[id+2].x=m_cur_atlas.m_right_bottom[tex_index].x;
					m_uvs[id+3].x=m_cur_atlas.m_right_bottom[tex_index].x;
					
					m_uvs[id+0].y=partial_y_1;
					m_uvs[id+1].y=partial_y_2;
					m_uvs[id+2].y=partial_y_2;
					m_uvs[id+3].y=partial_y_1;
				}

				// The index is advanced only after all four entries are set, so the next quad
				// starts at the following four slots.
				++m_quad_index;
			}
		}


		/// <summary>
		/// Draws a horizontal bar of three quads: a left cap, a stretched middle and a right cap.
		/// w, h and middle are multiples of the atlas sprite size, so 1 means one sprite width or
		/// height. The bar is 2*w+middle wide and 2*h tall.
		/// </summary>
		public void DrawSpriteBarHorizontal(Vector2 position, float w, float h, float middle, Color c, int tex_index)
		{
			// Scaling happens before the centring shift below, so middle*0.5 is half of the scaled
			// length.
			w*=m_cur_atlas.m_sprite_size[tex_index].x;
			h*=m_cur_atlas.m_sprite_size[tex_index].y;
			middle*=m_cur_atlas.m_sprite_size[tex_index].x;

			// Shifting left by half the middle centres the middle section on the given x. Example
			// after scaling: x 100, middle 40, w 10 gives x 80, a left cap at 70..80, the middle
			// at 80..120 and a right cap at 120..130.
			position.x=position.x-middle*0.5f;

			// Three quads are written, so at least three free slots are required. Otherwise the
			// whole bar is dropped and m_quad_index is left unchanged.
			if(m_quad_index<m_num_total_quads-2)
			{
				int id=m_quad_index*4;

				m_vertices[id+0].x=position.x-w;
				m_vertices[id+1].x=position.x-w;
				m_vertices[id+2].x=position.x;
				m_vertices[id+3].x=position.x;
				
				m_vertices[id+0].y=-position.y-h;
				m_vertices[id+1].y=-position.y+h;
				m_vertices[id+2].y=-position.y+h;
				m_vertices[id+3].y=-position.y-h;

				m_vertices[id].z=m_vertices[id+1].z=m_vertices[id+2].z=m_vertices[id+3].z=m_z_offset;

				m_colors[id+0]=m_colors[id+1]=m_colors[id+2]=m_colors[id+3]=c;

				// The left cap samples the left half of the sprite, from its left edge to its
				// centre column, at full sprite height.
				m_uvs[id+0].x=m_cur_atlas.m_left_top[tex_index].x;
				m_uvs[id+1].x=m_cur_atlas.m_left_top[tex_index].x;
				m_uvs[id+3].x=m_uvs[id+2].x=(m_cur_atlas.m_left_top[tex_index].x+m_cur_atlas.m_right_bottom[tex_index].x)*0.5f;

				m_uvs[id+2].y=m_cur_atlas.m_left_top[tex_index].y;
				m_uvs[id+3].y=m_cur_atlas.m_right_bottom[tex_index].y;
				m_uvs[id+0].y=m_cur_atlas.m_right_bottom[tex_index].y;
				m_uvs[id+1].y=m_cur_atlas.m_left_top[tex_index].y;

				++m_quad_index;

				id=m_quad_index*4;

				m_vertices[id+0].x=position.x;
				m_vertices[id+1].x=position.x;
				m_vertices[id+2].x=position.x+middle;
				m_vertices[id+3].x=position.x+middle;
				
				m_vertices[id+0].y=-position.y-h;
				m_vertices[id+1].y=-position.y+h;
				m_vertices[id+2].y=-position.y+h;
				m_vertices[id+3].y=-position.y-h;

				m_vertices[id].z=m_vertices[id+1].z=m_vertices[id+2].z=m_vertices[id+3].z=m_z_offset;

				m_colors[id+0]=m_colors[id+1]=m_colors[id+2]=m_colors[id+3]=c;

				// All four u values are the sprite's centre column, so the middle quad stretches
				// that single column over any length.
				m_uvs[id].x=m_uvs[id+1].x=m_uvs[id+2].x=m_uvs[id+3].x=(m_cur_atlas.m_left_top[tex_index].x+m_cur_atlas.m_right_bottom[tex_index].x)*0.5f;

				m_uvs[id+2].y=m_cur_atlas.m_left_top[tex_index].y;
				m_uvs[id+3].y=m_cur_atlas.m_right_bottom[tex_index].y;
				m_uvs[id+0].y=m_cur_atlas.m_right_bottom[tex_index].y;
				m_uvs[id+1].y=m_cur_atlas.m_left_top[tex_index].y;

				++m_quad_index;

				id=m_quad_index*4;

				m_vertices[id+0].x=position.x+middle;
				m_vertices[id+1].x=position.x+middle;
				m_vertices[id+2].x=position.x+middle+w;
				m_vertices[id+3].x=position.x+middle+w;
				
				m_vertices[id+0].y=-position.y-h;
				m_vertices[id+1].y=-position.y+h;
				m_vertices[id+2].y=-position.y+h;
				m_vertices[id+3].y=-position.y-h;

				m_vertices[id].z=m_vertices[id+1].z=m_vertices[id+2].z=m_vertices[id+3].z=m_z_offset;

				m_colors[id+0]=m_colors[id+1]=m_colors[id+2]=m_colors[id+3]=c;

				// The right cap samples from the centre column to the right edge, mirroring the
				// left cap so the three pieces meet at the same column.
				m_uvs[id+0].x=m_uvs[id+1].x=(m_cur_atlas.m_left_top[tex_index].x+m_cur_atlas.m_right_bottom[tex_index].x)*0.5f;
				m_uvs[id+2].x=m_uvs[id+3].x=m_cur_atlas.m_right_bottom[tex_index].x;

				m_uvs[id+2].y=m_cur_atlas.m_left_top[tex_index].y;
				m_uvs[id+3].y=m_cur_atlas.m_right_bottom[tex_index].y;
				m_uvs[id+0].y=m_cur_atlas.m_right_bottom[tex_index].y;
				m_uvs[id+1].y=m_cur_atlas.m_left_top[tex_index].y;

				++m_quad_index;
			}
		}

		/// <summary>
		/// Draws a vertical bar of three stacked quads, each 2*w wide: a cap h tall, a middle
		/// height tall, and another cap h tall. Unlike the sprite bar, w, h and height are used as
		/// given, not scaled by the sprite size.
		/// </summary>
		public void DrawQuadBarVertical(Vector2 position, float w, float h, float height, Color c, int tex_index)
		{
			// Moving by half the height centres the middle section on the given y. Example: y 50
			// and height 20 give y 60; the middle then spans screen y 40..60, and the caps reach
			// 60+h and 40-h.
			position.y+=height*0.5f;
			
			Vector2 size=new Vector2(w, h);

			// The same three-slot requirement as the horizontal bars applies, and the bar is
			// dropped whole when it fails.
			if(m_quad_index<m_num_total_quads-2)
			{
				int id=m_quad_index*4;

				m_vertices[id+0].x=position.x-size.x;
				m_vertices[id+1].x=position.x-size.x;
				m_vertices[id+2].x=position.x+size.x;
				m_vertices[id+3].x=position.x+size.x;
				
				m_vertices[id+0].y=-position.y-size.y;
				m_vertices[id+1].y=-position.y;
				m_vertices[id+2].y=-position.y;
				m_vertices[id+3].y=-position.y-size.y;

				m_vertices[id].z=m_vertices[id+1].z=m_vertices[id+2].z=m_vertices[id+3].z=m_z_offset;

				m_colors[id+0]=m_colors[id+1]=m_colors[id+2]=m_colors[id+3]=c;

				m_uvs[id].x=m_cur_atlas.m_left_top[tex_index].x;
				m_uvs[id+1].x=m_cur_atlas.m_left_top[tex_index].x;
				m_uvs[id+2].x=m_cur_atlas.m_right_bottom[tex_index].x;
				m_uvs[id+3].x=m_cur_atlas.m_right_bottom[tex_index].x;

				// This first cap lies below the middle on screen, from screen y position.y to
				// position.y+h. It samples the lower half of the sprite, from the centre row to
				// the bottom edge.
				m_uvs[id+2].y=(m_cur_atlas.m_left_top[tex_index].y+m_cur_atlas.m_right_bottom[tex_index].y)*0.5f;
				m_uvs[id+3].y=m_cur_atlas.m_right_bottom[tex_index].y;
				m_uvs[id+0].y=m_cur_atlas.m_right_bottom[tex_index].y;
				m_uvs[id+1].y=m_uvs[id+2].y;

				++m_quad_index;

				id=m_quad_index*4;

				m_vertices[id+0].x=position.x-size.x;
				m_vertices[id+1].x=position.x-size.x;
				m_vertices[id+2].x=position.x+size.x;
				m_vertices[id+3].x=position.x+size.x;
				
				m_vertices[id+0].y=-position.y;
				m_vertices[id+1].y=-position.y+height;
				m_vertices[id+2].y=-position.y+height;
				m_vertices[id+3].y=-position.y;

				m_vertices[id].z=m_vertices[id+1].z=m_vertices[id+2].z=m_vertices[id+3].z=m_z_offset;

				m_colors[id+0]=m_colors[id+1]=m_colors[id+2]=m_colors[id+3]=c;

				m_uvs[id].x=m_cur_atlas.m_left_top[tex_index].x;
				m_uvs[id+1].x=m_cur_atlas.m_left_top[tex_index].x;
				m_uvs[id+2].x=m_cur_atlas.m_right_bottom[tex_index].x;
				m_uvs[id+3].x=m_cur_atlas.m_right_bottom[tex_index].x;

				// The middle quad uses only the centre row for v, stretching it over height, while
				// u spans the full sprite width.
				m_uvs[id+2].y=(m_cur_atlas.m_left_top[tex_index].y+m_cur_atlas.m_right_bottom[tex_index].y)*0.5f;
				m_uvs[id+3].y=m_uvs[id+2].y;
				m_uvs[id+0].y=m_uvs[id+2].y;
				m_uvs[id+1].y=m_uvs[id+2].y;
				
				++m_quad_index;

				id=m_quad_index*4;

				m_vertices[id+0].x=position.x-size.x;
				m_vertices[id+1].x=position.x-size.x;
				m_vertices[id+2].x=position.x+size.x;
				m_vertices[id+3].x=position.x+size.x;
				
				m_vertices[id+0].y=-position.y+height;
				m_vertices[id+1].y=-position.y+height+size.y;
				m_vertices[id+2].y=-position.y+height+size.y;
				m_vertices[id+3].y=-position.y+height;

				m_vertices[id].z=m_vertices[id+1].z=m_vertices[id+2].z=m_vertices[id+3].z=m_z_offset;

				m_colors[id+0]=m_colors[id+1]=m_colors[id+2]=m_colors[id+3]=c;

				m_uvs[id].x=m_cur_atlas.m_left_top[tex_index].x;
				m_uvs[id+1].x=m_cur_atlas.m_left_top[tex_index].x;
				m_uvs[id+2].x=m_cur_atlas.m_right_bottom[tex_index].x;
				m_uvs[id+3].x=m_cur_atlas.m_right_bottom[tex_index].x;

				// The last cap sits above the middle on screen and samples the top half of the
				// sprite, from the top edge down to the centre row.
				m_uvs[id+2].y=m_cur_atlas.m_left_top[tex_index].y;
				m_uvs[id+3].y=(m_cur_atlas.m_left_top[tex_index].y+m_cur_atlas.m_right_bottom[tex_index].y)*0.5f;
				m_uvs[id+0].y=m_uvs[id+3].y;
				m_uvs[id+1].y=m_cur_atlas.m_left_top[tex_index].y;

				++m_quad_index;
			}
		}

		/// <summary>
		/// Same three-quad layout and UV split as DrawSpriteBarHorizontal, but w, h and middle are
		/// in the caller's units with no multiplication by sprite size. The bar is 2*w+middle wide
		/// and 2*h tall, centred on position.
		/// </summary>
		public void DrawQuadBarHorizontal(Vector2 position, float w, float h, float middle, Color c, int tex_index)
		{
			// The half-middle shift centres the middle section on position.x, using the unscaled
			// middle.
			position.x=position.x-middle*0.5f;

			// Three free slots are needed, or nothing is drawn.
			if(m_quad_index<m_num_total_quads-2)
			{
				int id=m_quad_index*4;

				m_vertices[id+0].x=position.x-w;
				m_vertices[id+1].x=position.x-w;
				m_vertices[id+2].x=position.x;
				m_vertices[id+3].x=position.x;
				
				m_vertices[id+0].y=-position.y-h;
				m_vertices[id+1].y=-position.y+h;
				m_vertices[id+2].y=-position.y+h;
				m_vertices[id+3].y=-position.y-h;

				m_vertices[id].z=m_vertices[id+1].z=m_vertices[id+2].z=m_vertices[id+3].z=m_z_offset;

				m_colors[id+0]=m_colors[id+1]=m_colors[id+2]=m_colors[id+3]=c;

				m_uvs[id+0].x=m_cur_atlas.m_left_top[tex_index].x;
				m_uvs[id+1].x=m_cur_atlas.m_left_top[tex_index].x;
				m_uvs[id+3].x=m_uvs[id+2].x=(m_cur_atlas.m_left_top[tex_index].x+m_cur_atlas.m_right_bottom[tex_index].x)*0.5f;

				m_uvs[id+2].y=m_cur_atlas.m_left_top[tex_index].y;
				m_uvs[id+3].y=m_cur_atlas.m_right_bottom[tex_index].y;
				m_uvs[id+0].y=m_cur_atlas.m_right_bottom[tex_index].y;
				m_uvs[id+1].y=m_cur_atlas.m_left_top[tex_index].y;

				++m_quad_index;

				id=m_quad_index*4;

				m_vertices[id+0].x=position.x;
				m_vertices[id+1].x=position.x;
				m_vertices[id+2].x=position.x+middle;
				m_vertices[id+3].x=position.x+middle;
				
				m_vertices[id+0].y=-position.y-h;
				m_vertices[id+1].y=-position.y+h;
				m_vertices[id+2].y=-position.y+h;
				m_vertices[id+3].y=-position.y-h;

				m_vertices[id].z=m_vertices[id+1].z=m_vertices[id+2].z=m_vertices[id+3].z=m_z_offset;

				m_colors[id+0]=m_colors[id+1]=m_colors[id+2]=m_colors[id+3]=c;

				m_uvs[id].x=m_uvs[id+1].x=m_uvs[id+2].x=m_uvs[id+3].x=(m_cur_atlas.m_left_top[tex_index].x+m_cur_atlas.m_right_bottom[tex_index].x)*0.5f;

				m_uvs[id+2].y=m_cur_atlas.m_left_top[tex_index].y;
				m_uvs[id+3].y=m_cur_atlas.m_right_bottom[tex_index].y;
				m_uvs[id+0].y=m_cur_atlas.m_right_bottom[tex_index].y;
				m_uvs[id+1].y=m_cur_atlas.m_left_top[tex_index].y;

				++m_quad_index;

				id=m_quad_index*4;

				m_vertices[id+0].x=position.x+middle;
				m_vertices[id+1].x=position.x+middle;
				m_vertices[id+2].x=position.x+middle+w;
				m_vertices[id+3].x=position.x+middle+w;

				m_vertices[id+0].y=-position.y-h;
				m_vertices[id+1].y=-position.y+h;
				m_vertices[id+2].y=-position.y+h;
				m_vertices[id+3].y=-position.y-h;

				m_vertices[id].z=m_vertices[id+1].z=m_vertices[id+2].z=m_vertices[id+3].z=m_z_offset;

				m_colors[id+0]=m_colors[id+1]=m_colors[id+2]=m_colors[id+3]=c;

				m_uvs[id+0].x=m_uvs[id+1].x=(m_cur_atlas.m_left_top[tex_index].x+m_cur_atlas.m_right_bottom[tex_index].x)*0.5f;
				m_uvs[id+2].x=m_uvs[id+3].x=m_cur_atlas.m_right_bottom[tex_index].x;

				m_uvs[id+2].y=m_cur_atlas.m_left_top[tex_index].y;
				m_uvs[id+3].y=m_cur_atlas.m_right_bottom[tex_index].y;
				m_uvs[id+0].y=m_cur_atlas.m_right_bottom[tex_index].y;
				m_uvs[id+1].y=m_cur_atlas.m_left_top[tex_index].y;

				++m_quad_index;
			}
		}
		/// <summary>
		/// Draws a hollow nine-slice frame with no centre quad, so whatever lies behind shows
		/// through the hole. Corners come from the sprite's quarters, and edges stretch its centre
		/// row or column. The hole is middle_w by middle_h, the border is w wide at the sides and h
		/// tall at top and bottom, and the outer size is 2*w+middle_w by 2*h+middle_h.
		/// </summary>
		public void DrawFrameEmptyCenter(Vector2 position, float w, float h, float middle_w, float middle_h, Color c, int tex_index)
		{
			// The shift moves position to the hole's top-left screen corner, centring the hole on
			// the given point. Example: position (100, 50) with a 40 by 20 hole gives (80, 40);
			// the hole spans screen x 80..120 and y 40..60.
			position.x-=middle_w*0.5f;
			position.y-=middle_h*0.5f;

			// Eight quads are written, and the check requires eight free slots. Otherwise the
			// frame is dropped whole.
			if(m_quad_index<m_num_total_quads-7)
			{
				//left top

				int id=m_quad_index*4;

				// The top row spans mesh y -position.y to -position.y+h, which is screen y
				// position.y-h to position.y, directly above the hole.
				m_vertices[id+0].x=position.x-w;
				m_vertices[id+1].x=position.x-w;
				m_vertices[id+2].x=position.x;
				m_vertices[id+3].x=position.x;
				
				m_vertices[id+0].y=-position.y;
				m_vertices[id+1].y=-position.y+h;
				m_vertices[id+2].y=-position.y+h;
				m_vertices[id+3].y=-position.y;

				m_vertices[id].z=m_vertices[id+1].z=m_vertices[id+2].z=m_vertices[id+3].z=m_z_offset;

				m_colors[id+0]=m_colors[id+1]=m_colors[id+2]=m_colors[id+3]=c;

				// The top-left corner samples the sprite's top-left quarter: u from the left edge
				// to the centre column, v from the top edge to the centre row.
				m_uvs[id].x=m_uvs[id+1].x=m_cur_atlas.m_left_top[tex_index].x;
				m_uvs[id+3].x=m_uvs[id+2].x=(m_cur_atlas.m_left_top[tex_index].x+m_cur_atlas.m_right_bottom[tex_index].x)*0.5f;

				m_uvs[id].y=m_uvs[id+3].y=(m_cur_atlas.m_left_top[tex_index].y+m_cur_atlas.m_right_bottom[tex_index].y)*0.5f;
				m_uvs[id+1].y=m_uvs[id+2].y=m_cur_atlas.m_left_top[tex_index].y;

				++m_quad_index;

				//middle top

				id=m_quad_index*4;

				m_vertices[id+0].x=position.x;
				m_vertices[id+1].x=position.x;
				m_vertices[id+2].x=position.x+middle_w;
				m_vertices[id+3].x=position.x+middle_w;
				
				m_vertices[id+0].y=-position.y;
				m_vertices[id+1].y=-position.y+h;
				m_vertices[id+2].y=-position.y+h;
				m_vertices[id+3].y=-position.y;
				
				m_vertices[id].z=m_vertices[id+1].z=m_vertices[id+2].z=m_vertices[id+3].z=m_z_offset;

				m_colors[id+0]=m_colors[id+1]=m_colors[id+2]=m_colors[id+3]=c;

				// The top edge uses the centre column for every u, stretching it across middle_w,
				// with v from the upper half of the sprite.
				m_uvs[id+0].x=m_uvs[id+1].x=m_uvs[id+2].x=m_uvs[id+3].x=(m_cur_atlas.m_left_top[tex_index].x+m_cur_atlas.m_right_bottom[tex_index].x)*0.5f;

				m_uvs[id+0].y=m_uvs[id+3].y=(m_cur_atlas.m_left_top[tex_index].y+m_cur_atlas.m_right_bottom[tex_index].y)*0.5f;
				m_uvs[id+1].y=m_uvs[id+2].y=m_cur_atlas.m_left_top[tex_index].y;

				++m_quad_index;

				// The top-right corner reaches from the hole's right edge outward by w and samples
				// the sprite's top-right quarter.
				id=m_quad_index*4;

				m_vertices[id+0].x=position.x+middle_w;
				m_vertices[id+1].x=position.x+middle_w;
				m_vertices[id+2].x=position.x+middle_w+w;
				m_vertices[id+3].x=position.x+middle_w+w;
				
				m_vertices[id+0].y=-position.y;
				m_vertices[id+1].y=-position.y+h;
				m_vertices[id+2].y=-position.y+h;
				m_vertices[id+3].y=-position.y;

				m_vertices[id].z=m_vertices[id+1].z=m_vertices[id+2].z=m_vertices[id+3].z=m_z_offset;

				m_colors[id+0]=m_colors[id+1]=m_colors[id+2]=m_colors[id+3]=c;

				m_uvs[id+0].x=m_uvs[id+1].x=(m_cur_atlas.m_left_top[tex_index].x+m_cur_atlas.m_right_bottom[tex_index].x)*0.5f;
				m_uvs[id+2].x=m_uvs[id+3].x=m_cur_atlas.m_right_bottom[tex_index].x;

				m_uvs[id+0].y=m_uvs[id+3].y=(m_cur_atlas.m_left_top[tex_index].y+m_cur_atlas.m_right_bottom[tex_index].y)*0.5f;
				m_uvs[id+1].y=m_uvs[id+2].y=m_cur_atlas.m_left_top[tex_index].y;

				++m_quad_index;

				//left middle

				id=m_quad_index*4;

				// The middle row spans screen y position.y to position.y+middle_h, the hole's own
				// height, with one piece on each side.
				m_vertices[id+0].x=position.x-w;
				m_vertices[id+1].x=position.x-w;
				m_vertices[id+2].x=position.x;
				m_vertices[id+3].x=position.x;
				
				m_vertices[id+0].y=-position.y-middle_h;
				m_vertices[id+1].y=-position.y;
				m_vertices[id+2].y=-position.y;
				m_vertices[id+3].y=-position.y-middle_h;

				m_vertices[id].z=m_vertices[id+1].z=m_vertices[id+2].z=m_vertices[id+3].z=m_z_offset;

				m_colors[id+0]=m_colors[id+1]=m_colors[id+2]=m_colors[id+3]=c;

				m_uvs[id+0].x=m_uvs[id+1].x=m_cur_atlas.m_left_top[tex_index].x;
				m_uvs[id+3].x=m_uvs[id+2].x=(m_cur_atlas.m_left_top[tex_index].x+m_cur_atlas.m_right_bottom[tex_index].x)*0.5f;

				// Every v is the centre row, so the side piece stretches that row over the hole's
				// height; u covers the left half here and the right half in the next quad.
				m_uvs[id+0].y=m_uvs[id+3].y=m_uvs[id+1].y=m_uvs[id+2].y=(m_cur_atlas.m_left_top[tex_index].y+m_cur_atlas.m_right_bottom[tex_index].y)*0.5f;
				
				++m_quad_index;

				//right middle

				id=m_quad_index*4;

				m_vertices[id+0].x=position.x+middle_w;
				m_vertices[id+1].x=position.x+middle_w;
				m_vertices[id+2].x=position.x+middle_w+w;
				m_vertices[id+3].x=position.x+middle_w+w;
				
				m_vertices[id+0].y=-position.y-middle_h;
				m_vertices[id+1].y=-position.y;
				m_vertices[id+2].y=-position.y;
				m_vertices[id+3].y=-position.y-middle_h;

				m_vertices[id].z=m_vertices[id+1].z=m_vertices[id+2].z=m_vertices[id+3].z=m_z_offset;

				m_colors[id+0]=m_colors[id+1]=m_colors[id+2]=m_colors[id+3]=c;

				m_uvs[id+0].x=m_uvs[id+1].x=(m_cur_atlas.m_left_top[tex_index].x+m_cur_atlas.m_right_bottom[tex_index].x)*0.5f;
				m_uvs[id+2].x=m_uvs[id+3].x=m_cur_atlas.m_right_bottom[tex_index].x;

				m_uvs[id+0].y=m_uvs[id+3].y=m_uvs[id+1].y=m_uvs[id+2].y=(m_cur_atlas.m_left_top[tex_index].y+m_cur_atlas.m_right_bottom[tex_index].y)*0.5f;

				++m_quad_index;

				//left bottom

				id=m_quad_index*4;

				m_vertices[id+0].x=position.x-w;
				m_vertices[id+1].x=position.x-w;
				m_vertices[id+2].x=position.x;
				m_vertices[id+3].x=position.x;

				// The bottom row reaches from the hole's lower edge down by h on screen.
				m_vertices[id+0].y=-position.y-middle_h-h;
				m_vertices[id+1].y=-position.y-middle_h;
				m_vertices[id+2].y=-position.y-middle_h;
				m_vertices[id+3].y=-position.y-middle_h-h;

				m_vertices[id].z=m_vertices[id+1].z=m_vertices[id+2].z=m_vertices[id+3].z=m_z_offset;

				m_colors[id+0]=m_colors[id+1]=m_colors[id+2]=m_colors[id+3]=c;

				m_uvs[id+0].x=m_uvs[id+1].x=m_cur_atlas.m_left_top[tex_index].x;
				m_uvs[id+3].x=m_uvs[id+2].x=(m_cur_atlas.m_left_top[tex_index].x+m_cur_atlas.m_right_bottom[tex_index].x)*0.5f;

				// The bottom-left corner samples the sprite's lower-left quarter, from the centre
				// row to the bottom edge.
				m_uvs[id+1].y=m_uvs[id+2].y=(m_cur_atlas.m_left_top[tex_index].y+m_cur_atlas.m_right_bottom[tex_index].y)*0.5f;
				m_uvs[id+0].y=m_uvs[id+3].y=m_cur_atlas.m_right_bottom[tex_index].y;

				++m_quad_index;

				//middle bottom

				id=m_quad_index*4;

				m_vertices[id+0].x=position.x;
				m_vertices[id+1].x=position.x;
				m_vertices[id+2].x=position.x+middle_w;
				m_vertices[id+3].x=position.x+middle_w;
				
				m_vertices[id+0].y=-position.y-middle_h-h;
				m_vertices[id+1].y=-position.y-middle_h;
				m_vertices[id+2].y=-position.y-middle_h;
				m_vertices[id+3].y=-position.y-middle_h-h;

				m_vertices[id].z=m_vertices[id+1].z=m_vertices[id+2].z=m_vertices[id+3].z=m_z_offset;

				m_colors[id+0]=m_colors[id+1]=m_colors[id+2]=m_colors[id+3]=c;

				// The bottom edge stretches the centre column across middle_w, with v from the
				// lower half of the sprite.
				m_uvs[id+0].x=m_uvs[id+1].x=m_uvs[id+2].x=m_uvs[id+3].x=(m_cur_atlas.m_left_top[tex_index].x+m_cur_atlas.m_right_bottom[tex_index].x)*0.5f;

				m_uvs[id+1].y=m_uvs[id+2].y=(m_cur_atlas.m_left_top[tex_index].y+m_cur_atlas.m_right_bottom[tex_index].y)*0.5f;
				m_uvs[id+0].y=m_uvs[id+3].y=m_cur_atlas.m_right_bottom[tex_index].y;

				++m_quad_index;

				//right bottom

				id=m_quad_index*4;

				m_vertices[id+0].x=position.x+middle_w;
				m_vertices[id+1].x=position.x+middle_w;
				m_vertices[id+2].x=position.x+middle_w+w;
				m_vertices[id+3].x=position.x+middle_w+w;
				
				m_vertices[id+0].y=-position.y-middle_h-h;
				m_vertices[id+1].y=-position.y-middle_h;
				m_vertices[id+2].y=-position.y-middle_h;
				m_vertices[id+3].y=-position.y-middle_h-h;

				m_vertices[id].z=m_vertices[id+1].z=m_vertices[id+2].z=m_vertices[id+3].z=m_z_offset;

				m_colors[id+0]=m_colors[id+1]=m_colors[id+2]=m_colors[id+3]=c;

				// The bottom-right corner samples the lower-right quarter. It completes the eight
				// quads, leaving m_quad_index eight past its starting value.
				m_uvs[id+0].x=m_uvs[id+1].x=(m_cur_atlas.m_left_top[tex_index].x+m_cur_atlas.m_right_bottom[tex_index].x)*0.5f;
				m_uvs[id+2].x=m_uvs[id+3].x=m_cur_atlas.m_right_bottom[tex_index].x;

				m_uvs[id+1].y=m_uvs[id+2].y=(m_cur_atlas.m_left_top[tex_index].y+m_cur_atlas.m_right_bottom[tex_index].y)*0.5f;
				m_uvs[id+0].y=m_uvs[id+3].y=m_cur_atlas.m_right_bottom[tex_index].y;

				++m_quad_index;
			}
		}
	}
}
