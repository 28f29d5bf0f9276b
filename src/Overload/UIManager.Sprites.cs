/*
 * Builds a batch of coloured, textured quads by writing four vertices, four colours and four UVs
 * per quad into the shared m_vertices, m_colors and m_uvs arrays at slot m_quad_index, then
 * advancing that index. Once m_quad_index reaches m_num_total_quads, further draws do nothing.
 * Draws only ever advance the index. Positions arrive with y growing downward and are negated into
 * a y-up vertex space, and every quad sits at depth m_z_offset. Texture coordinates come from the
 * current atlas m_cur_atlas by sprite index. DrawWavesFan builds corner outlines with
 * DrawCornerQuad and DrawDoubleOffsetQuad in top-left orientation, then turns them into place with
 * PreviousQuadsRotate.
 */
using UnityEngine;

namespace Overload
{
public partial class UIManager
{
	// Rotate a sprite to a certain orientation using cached values.
	public void DrawSpriteRotated(Vector2 position, Vector2 scale, float rotation, Color c, int tex_index)
	{
		// scale is a half-extent in sprite units: multiplied by the atlas sprite size, it gives
		// the distance from position to each edge. For example, scale (1, 1) on a sprite size of
		// (16, 8) gives a 32 by 16 quad. The atlas entry is read before the capacity check, so
		// tex_index must be valid even when the buffer is full.
		scale.x *= m_cur_atlas.m_sprite_size[tex_index].x;
		scale.y *= m_cur_atlas.m_sprite_size[tex_index].y;

		// Capacity guard: with every quad slot used, the call returns without writing or reporting
		// anything, so overflowing draws vanish instead of throwing.
		if (m_quad_index < m_num_total_quads)
		{
			float sine = Mathf.Sin(rotation);
			float cosine = Mathf.Cos(rotation);

			// Each quad owns four consecutive entries starting at bi in all three buffers.
			int bi = m_quad_index * 4;
			// Corners 0 to 3 are bottom-left, top-left, top-right and bottom-right in vertex
			// space, each offset turned by rotation. The signs turn a positive angle clockwise in
			// that y-up space. For rotation pi/2 (sine 1, cosine 0), corner 0 lands at (position.x
			// - scale.y, -position.y + scale.x).
			m_vertices[bi + 0].x = position.x - (cosine * scale.x) - (sine * scale.y);
			m_vertices[bi + 1].x = position.x - (cosine * scale.x) + (sine * scale.y);
			m_vertices[bi + 2].x = position.x + (cosine * scale.x) + (sine * scale.y);
			m_vertices[bi + 3].x = position.x + (cosine * scale.x) - (sine * scale.y);
			// Negating position.y maps the downward-growing input coordinates into the y-up vertex
			// space.
			m_vertices[bi + 0].y = -position.y - (cosine * scale.y) + (sine * scale.x);
			m_vertices[bi + 1].y = -position.y + (cosine * scale.y) + (sine * scale.x);
			m_vertices[bi + 2].y = -position.y + (cosine * scale.y) - (sine * scale.x);
			m_vertices[bi + 3].y = -position.y - (cosine * scale.y) - (sine * scale.x);
			m_vertices[bi + 0].z = m_vertices[bi + 1].z = m_vertices[bi + 2].z = m_vertices[bi + 3].z = m_z_offset;

			m_colors[bi + 0] = m_colors[bi + 1] = m_colors[bi + 2] = m_colors[bi + 3] = c;

			// Vertex 1 takes both coordinates of m_left_top and vertex 3 both of m_right_bottom,
			// while the other two mix them, so the sprite rectangle maps onto the quad unmirrored.
			m_uvs[bi + 0].x = m_cur_atlas.m_left_top[tex_index].x;
			m_uvs[bi + 1].x = m_cur_atlas.m_left_top[tex_index].x;
			m_uvs[bi + 2].x = m_cur_atlas.m_right_bottom[tex_index].x;
			m_uvs[bi + 3].x = m_cur_atlas.m_right_bottom[tex_index].x;
			m_uvs[bi + 2].y = m_cur_atlas.m_left_top[tex_index].y;
			m_uvs[bi + 3].y = m_cur_atlas.m_right_bottom[tex_index].y;
			m_uvs[bi + 0].y = m_cur_atlas.m_right_bottom[tex_index].y;
			m_uvs[bi + 1].y = m_cur_atlas.m_left_top[tex_index].y;
			// The index advances only inside the guard, so m_quad_index never exceeds
			// m_num_total_quads.
			m_quad_index++;
		}
	}

	// Rotate a sprite to a certain orientation using cached values.
	public void DrawSpriteRotated(Vector2 position, Vector2 scale, float rotation, Color c, int tex_index, bool flip)
	{
		// Same half-extent scaling and corner math as the overload without flip; only the u
		// coordinates change.
		scale.x *= m_cur_atlas.m_sprite_size[tex_index].x;
		scale.y *= m_cur_atlas.m_sprite_size[tex_index].y;

		if (m_quad_index < m_num_total_quads)
		{
			float sine = Mathf.Sin(rotation);
			float cosine = Mathf.Cos(rotation);

			int bi = m_quad_index * 4;
			m_vertices[bi + 0].x = position.x - (cosine * scale.x) - (sine * scale.y);
			m_vertices[bi + 1].x = position.x - (cosine * scale.x) + (sine * scale.y);
			m_vertices[bi + 2].x = position.x + (cosine * scale.x) + (sine * scale.y);
			m_vertices[bi + 3].x = position.x + (cosine * scale.x) - (sine * scale.y);
			m_vertices[bi + 0].y = -position.y - (cosine * scale.y) + (sine * scale.x);
			m_vertices[bi + 1].y = -position.y + (cosine * scale.y) + (sine * scale.x);
			m_vertices[bi + 2].y = -position.y + (cosine * scale.y) - (sine * scale.x);
			m_vertices[bi + 3].y = -position.y - (cosine * scale.y) - (sine * scale.x);
			m_vertices[bi + 0].z = m_vertices[bi + 1].z = m_vertices[bi + 2].z = m_vertices[bi + 3].z = m_z_offset;

			m_colors[bi + 0] = m_colors[bi + 1] = m_colors[bi + 2] = m_colors[bi + 3] = c;

			// flip swaps which side samples m_left_top.x, mirroring the sprite left to right
			// inside the quad; v is unchanged.
			if (flip)
			{
				m_uvs[bi + 2].x = m_cur_atlas.m_left_top[tex_index].x;
				m_uvs[bi + 3].x = m_cur_atlas.m_left_top[tex_index].x;
				m_uvs[bi + 0].x = m_cur_atlas.m_right_bottom[tex_index].x;
				m_uvs[bi + 1].x = m_cur_atlas.m_right_bottom[tex_index].x;
			}
			else
			{
				m_uvs[bi + 0].x = m_cur_atlas.m_left_top[tex_index].x;
				m_uvs[bi + 1].x = m_cur_atlas.m_left_top[tex_index].x;
				m_uvs[bi + 2].x = m_cur_atlas.m_right_bottom[tex_index].x;
				m_uvs[bi + 3].x = m_cur_atlas.m_right_bottom[tex_index].x;
			}
			m_uvs[bi + 2].y = m_cur_atlas.m_left_top[tex_index].y;
			m_uvs[bi + 3].y = m_cur_atlas.m_right_bottom[tex_index].y;
			m_uvs[bi + 0].y = m_cur_atlas.m_right_bottom[tex_index].y;
			m_uvs[bi + 1].y = m_cur_atlas.m_left_top[tex_index].y;
			m_quad_index++;
		}
	}

	// Rotate a 2x sprite to a certain orientation using cached values.
	public void DrawSpriteRotatedOffset(Vector2 position, Vector2 scale, float rotation, Color c, int tex_index, bool flip)
	{
		scale.x *= m_cur_atlas.m_sprite_size[tex_index].x;
		// The y half-extent is doubled because the quad hangs off one side of position instead of
		// being centred on it. With sprite size y 10 and scale.y 1, it spans from -position.y down
		// to -position.y - 20 before rotation: the same height as DrawSpriteRotated, but pivoting
		// on the middle of its top edge.
		scale.y *= m_cur_atlas.m_sprite_size[tex_index].y*2f;

		if (m_quad_index < m_num_total_quads)
		{
			float sine = Mathf.Sin(rotation);
			float cosine = Mathf.Cos(rotation);

			int bi = m_quad_index * 4;
			m_vertices[bi + 0].x = position.x - (cosine * scale.x) - (sine * scale.y);
			// Vertices 1 and 2 have no scale.y term, so they stay on the pivot line at plus and
			// minus scale.x, turned by rotation.
			m_vertices[bi + 1].x = position.x - (cosine * scale.x);
			m_vertices[bi + 2].x = position.x + (cosine * scale.x);
			m_vertices[bi + 3].x = position.x + (cosine * scale.x) - (sine * scale.y);
			m_vertices[bi + 0].y = -position.y - (cosine * scale.y) + (sine * scale.x);
			m_vertices[bi + 1].y = -position.y + (sine * scale.x);
			m_vertices[bi + 2].y = -position.y - (sine * scale.x);
			m_vertices[bi + 3].y = -position.y - (cosine * scale.y) - (sine * scale.x);
			m_vertices[bi + 0].z = m_vertices[bi + 1].z = m_vertices[bi + 2].z = m_vertices[bi + 3].z = m_z_offset;

			m_colors[bi + 0] = m_colors[bi + 1] = m_colors[bi + 2] = m_colors[bi + 3] = c;

			if (flip)
			{
				m_uvs[bi + 2].x = m_cur_atlas.m_left_top[tex_index].x;
				m_uvs[bi + 3].x = m_cur_atlas.m_left_top[tex_index].x;
				m_uvs[bi + 0].x = m_cur_atlas.m_right_bottom[tex_index].x;
				m_uvs[bi + 1].x = m_cur_atlas.m_right_bottom[tex_index].x;
			}
			else
			{
				m_uvs[bi + 0].x = m_cur_atlas.m_left_top[tex_index].x;
				m_uvs[bi + 1].x = m_cur_atlas.m_left_top[tex_index].x;
				m_uvs[bi + 2].x = m_cur_atlas.m_right_bottom[tex_index].x;
				m_uvs[bi + 3].x = m_cur_atlas.m_right_bottom[tex_index].x;
			}
			m_uvs[bi + 2].y = m_cur_atlas.m_left_top[tex_index].y;
			m_uvs[bi + 3].y = m_cur_atlas.m_right_bottom[tex_index].y;
			m_uvs[bi + 0].y = m_cur_atlas.m_right_bottom[tex_index].y;
			m_uvs[bi + 1].y = m_cur_atlas.m_left_top[tex_index].y;
			m_quad_index++;
		}
	}

	// Rotate a 2x sprite to a certain orientation using cached values.
	public void DrawSpriteRotatedOffset2(Vector2 position, Vector2 scale, float rotation, Color c, int tex_index, bool flip)
	{
		// Same doubled height and edge pivot as DrawSpriteRotatedOffset.
		scale.x *= m_cur_atlas.m_sprite_size[tex_index].x;
		scale.y *= m_cur_atlas.m_sprite_size[tex_index].y*2f;
		// Adding pi turns the quad half a turn, so for the same rotation it hangs on the opposite
		// side of position from DrawSpriteRotatedOffset's quad.
		rotation += Mathf.PI;

		if (m_quad_index < m_num_total_quads)
		{
			float sine = Mathf.Sin(rotation);
			float cosine = Mathf.Cos(rotation);

			int bi = m_quad_index * 4;
			m_vertices[bi + 0].x = position.x - (cosine * scale.x) - (sine * scale.y);
			m_vertices[bi + 1].x = position.x - (cosine * scale.x);
			m_vertices[bi + 2].x = position.x + (cosine * scale.x);
			m_vertices[bi + 3].x = position.x + (cosine * scale.x) - (sine * scale.y);
			m_vertices[bi + 0].y = -position.y - (cosine * scale.y) + (sine * scale.x);
			m_vertices[bi + 1].y = -position.y + (sine * scale.x);
			m_vertices[bi + 2].y = -position.y - (sine * scale.x);
			m_vertices[bi + 3].y = -position.y - (cosine * scale.y) - (sine * scale.x);
			m_vertices[bi + 0].z = m_vertices[bi + 1].z = m_vertices[bi + 2].z = m_vertices[bi + 3].z = m_z_offset;

			m_colors[bi + 0] = m_colors[bi + 1] = m_colors[bi + 2] = m_colors[bi + 3] = c;

			if (flip)
			{
				m_uvs[bi + 2].x = m_cur_atlas.m_left_top[tex_index].x;
				m_uvs[bi + 3].x = m_cur_atlas.m_left_top[tex_index].x;
				m_uvs[bi + 0].x = m_cur_atlas.m_right_bottom[tex_index].x;
				m_uvs[bi + 1].x = m_cur_atlas.m_right_bottom[tex_index].x;
			}
			else
			{
				m_uvs[bi + 0].x = m_cur_atlas.m_left_top[tex_index].x;
				m_uvs[bi + 1].x = m_cur_atlas.m_left_top[tex_index].x;
				m_uvs[bi + 2].x = m_cur_atlas.m_right_bottom[tex_index].x;
				m_uvs[bi + 3].x = m_cur_atlas.m_right_bottom[tex_index].x;
			}
			// v is swapped relative to DrawSpriteRotatedOffset: vertices 1 and 2 on the pivot line
			// sample m_right_bottom.y, and the far vertices 0 and 3 sample m_left_top.y.
			m_uvs[bi + 3].y = m_cur_atlas.m_left_top[tex_index].y;
			m_uvs[bi + 2].y = m_cur_atlas.m_right_bottom[tex_index].y;
			m_uvs[bi + 1].y = m_cur_atlas.m_right_bottom[tex_index].y;
			m_uvs[bi + 0].y = m_cur_atlas.m_left_top[tex_index].y;
			m_quad_index++;
		}
	}

	// Draw a sprite with specified colour and scale to specific position.
	public void DrawSprite(Vector2 position, Vector2 scale, Color c, int tex_index)
	{
		// Unrotated draw: corners are plain plus-and-minus half-extents around position, with the
		// same corner order and UV layout as the rotated draws.
		scale.x *= m_cur_atlas.m_sprite_size[tex_index].x;
		scale.y *= m_cur_atlas.m_sprite_size[tex_index].y;

		if (m_quad_index < m_num_total_quads)
		{
			int bi = m_quad_index * 4;
			m_vertices[bi + 0].x = position.x - scale.x;
			m_vertices[bi + 1].x = position.x - scale.x;
			m_vertices[bi + 2].x = position.x + scale.x;
			m_vertices[bi + 3].x = position.x + scale.x;
			m_vertices[bi + 0].y = -position.y - scale.y;
			m_vertices[bi + 1].y = -position.y + scale.y;
			m_vertices[bi + 2].y = -position.y + scale.y;
			m_vertices[bi + 3].y = -position.y - scale.y;
			m_vertices[bi + 0].z = m_vertices[bi + 1].z = m_vertices[bi + 2].z = m_vertices[bi + 3].z = m_z_offset;

			m_colors[bi + 0] = m_colors[bi + 1] = m_colors[bi + 2] = m_colors[bi + 3] = c;

			m_uvs[bi + 0].x = m_cur_atlas.m_left_top[tex_index].x;
			m_uvs[bi + 1].x = m_cur_atlas.m_left_top[tex_index].x;
			m_uvs[bi + 2].x = m_cur_atlas.m_right_bottom[tex_index].x;
			m_uvs[bi + 3].x = m_cur_atlas.m_right_bottom[tex_index].x;
			m_uvs[bi + 2].y = m_cur_atlas.m_left_top[tex_index].y;
			m_uvs[bi + 3].y = m_cur_atlas.m_right_bottom[tex_index].y;
			m_uvs[bi + 0].y = m_cur_atlas.m_right_bottom[tex_index].y;
			m_uvs[bi + 1].y = m_cur_atlas.m_left_top[tex_index].y;
			m_quad_index++;
		}
	}

	// Draw a UI sprite with specified colour and scale to specific position.
	public void DrawSpriteUI(Vector2 position, float w, float h, Color c, float a, int tex_index)
	{
		// w and h are half-extents scaled by the sprite size, as scale is in DrawSprite.
		w *= m_cur_atlas.m_sprite_size[tex_index].x;
		h *= m_cur_atlas.m_sprite_size[tex_index].y;

		if (m_quad_index < m_num_total_quads)
		{
			// a replaces the colour's alpha. Color is a struct, so only this local copy changes
			// and the caller's value is untouched.
			c.a = a;
			int bi = m_quad_index * 4;
			m_vertices[bi + 0].x = position.x - w;
			m_vertices[bi + 1].x = position.x - w;
			m_vertices[bi + 2].x = position.x + w;
			m_vertices[bi + 3].x = position.x + w;
			m_vertices[bi + 0].y = -position.y - h;
			m_vertices[bi + 1].y = -position.y + h;
			m_vertices[bi + 2].y = -position.y + h;
			m_vertices[bi + 3].y = -position.y - h;
			m_vertices[bi + 0].z = m_vertices[bi + 1].z = m_vertices[bi + 2].z = m_vertices[bi + 3].z = m_z_offset;

			m_colors[bi + 0] = m_colors[bi + 1] = m_colors[bi + 2] = m_colors[bi + 3] = c;

			m_uvs[bi + 0].x = m_cur_atlas.m_left_top[tex_index].x;
			m_uvs[bi + 1].x = m_cur_atlas.m_left_top[tex_index].x;
			m_uvs[bi + 2].x = m_cur_atlas.m_right_bottom[tex_index].x;
			m_uvs[bi + 3].x = m_cur_atlas.m_right_bottom[tex_index].x;
			m_uvs[bi + 2].y = m_cur_atlas.m_left_top[tex_index].y;
			m_uvs[bi + 3].y = m_cur_atlas.m_right_bottom[tex_index].y;
			m_uvs[bi + 0].y = m_cur_atlas.m_right_bottom[tex_index].y;
			m_uvs[bi + 1].y = m_cur_atlas.m_left_top[tex_index].y;
			m_quad_index++;
		}
	}

	// Draw a UI sprite with specified colour and scale to specific position.
	public void DrawSpriteUIFlip(Vector2 position, float w, float h, Color c, float a, int tex_index)
	{
		// Same size, alpha and corner layout as DrawSpriteUI.
		w *= m_cur_atlas.m_sprite_size[tex_index].x;
		h *= m_cur_atlas.m_sprite_size[tex_index].y;

		if (m_quad_index < m_num_total_quads)
		{
			c.a = a;
			int bi = m_quad_index * 4;
			m_vertices[bi + 0].x = position.x - w;
			m_vertices[bi + 1].x = position.x - w;
			m_vertices[bi + 2].x = position.x + w;
			m_vertices[bi + 3].x = position.x + w;
			m_vertices[bi + 0].y = -position.y - h;
			m_vertices[bi + 1].y = -position.y + h;
			m_vertices[bi + 2].y = -position.y + h;
			m_vertices[bi + 3].y = -position.y - h;
			m_vertices[bi + 0].z = m_vertices[bi + 1].z = m_vertices[bi + 2].z = m_vertices[bi + 3].z = m_z_offset;

			m_colors[bi + 0] = m_colors[bi + 1] = m_colors[bi + 2] = m_colors[bi + 3] = c;

			// u is swapped so the left vertices sample m_right_bottom.x, mirroring the sprite
			// horizontally.
			m_uvs[bi + 2].x = m_cur_atlas.m_left_top[tex_index].x;
			m_uvs[bi + 3].x = m_cur_atlas.m_left_top[tex_index].x;
			m_uvs[bi + 0].x = m_cur_atlas.m_right_bottom[tex_index].x;
			m_uvs[bi + 1].x = m_cur_atlas.m_right_bottom[tex_index].x;
			m_uvs[bi + 2].y = m_cur_atlas.m_left_top[tex_index].y;
			m_uvs[bi + 3].y = m_cur_atlas.m_right_bottom[tex_index].y;
			m_uvs[bi + 0].y = m_cur_atlas.m_right_bottom[tex_index].y;
			m_uvs[bi + 1].y = m_cur_atlas.m_left_top[tex_index].y;
			m_quad_index++;
		}
	}

	// Draw a sprite with specified colour and scale to specific position.
	public void DrawSpriteUIRotated(Vector2 position, float w, float h, float rotation, Color c, float a, int tex_index)
	{
		w *= m_cur_atlas.m_sprite_size[tex_index].x;
		h *= m_cur_atlas.m_sprite_size[tex_index].y;

		if (m_quad_index < m_num_total_quads)
		{
			// As in DrawSpriteUI, only the local colour copy gets alpha a.
			c.a = a;
			float sine = Mathf.Sin(rotation);
			float cosine = Mathf.Cos(rotation);

			int bi = m_quad_index * 4;
			// Same clockwise turn as DrawSpriteRotated, with w and h as the half-extents; at
			// rotation 0 the corners match DrawSpriteUI exactly.
			m_vertices[bi + 0].x = position.x - (cosine * w) - (sine * h);
			m_vertices[bi + 1].x = position.x - (cosine * w) + (sine * h);
			m_vertices[bi + 2].x = position.x + (cosine * w) + (sine * h);
			m_vertices[bi + 3].x = position.x + (cosine * w) - (sine * h);
			m_vertices[bi + 0].y = -position.y - (cosine * h) + (sine * w);
			m_vertices[bi + 1].y = -position.y + (cosine * h) + (sine * w);
			m_vertices[bi + 2].y = -position.y + (cosine * h) - (sine * w);
			m_vertices[bi + 3].y = -position.y - (cosine * h) - (sine * w);
			m_vertices[bi + 0].z = m_vertices[bi + 1].z = m_vertices[bi + 2].z = m_vertices[bi + 3].z = m_z_offset;

			m_colors[bi + 0] = m_colors[bi + 1] = m_colors[bi + 2] = m_colors[bi + 3] = c;

			m_uvs[bi + 0].x = m_cur_atlas.m_left_top[tex_index].x;
			m_uvs[bi + 1].x = m_cur_atlas.m_left_top[tex_index].x;
			m_uvs[bi + 2].x = m_cur_atlas.m_right_bottom[tex_index].x;
			m_uvs[bi + 3].x = m_cur_atlas.m_right_bottom[tex_index].x;
			m_uvs[bi + 2].y = m_cur_atlas.m_left_top[tex_index].y;
			m_uvs[bi + 3].y = m_cur_atlas.m_right_bottom[tex_index].y;
			m_uvs[bi + 0].y = m_cur_atlas.m_right_bottom[tex_index].y;
			m_uvs[bi + 1].y = m_cur_atlas.m_left_top[tex_index].y;
			m_quad_index++;
		}
	}

	// Rotate a quad from a texture to a certain position with set sizes, orientation and colours.
	public void DrawQuadRotated(Vector2 position, Vector2 scale, float rotation, Color c, int tex_index, bool flip = false)
	{
		// Unlike the sprite draws, scale is not multiplied by the atlas sprite size, so it is the
		// half-extent directly in vertex units: scale (5, 2) gives a 10 by 4 quad.
		if (m_quad_index < m_num_total_quads)
		{
			float sine = Mathf.Sin(rotation);
			float cosine = Mathf.Cos(rotation);

			int bi = m_quad_index * 4;
			m_vertices[bi + 0].x = position.x - (cosine * scale.x) - (sine * scale.y);
			m_vertices[bi + 1].x = position.x - (cosine * scale.x) + (sine * scale.y);
			m_vertices[bi + 2].x = position.x + (cosine * scale.x) + (sine * scale.y);
			m_vertices[bi + 3].x = position.x + (cosine * scale.x) - (sine * scale.y);
			m_vertices[bi + 0].y = -position.y - (cosine * scale.y) + (sine * scale.x);
			m_vertices[bi + 1].y = -position.y + (cosine * scale.y) + (sine * scale.x);
			m_vertices[bi + 2].y = -position.y + (cosine * scale.y) - (sine * scale.x);
			m_vertices[bi + 3].y = -position.y - (cosine * scale.y) - (sine * scale.x);
			m_vertices[bi + 0].z = m_vertices[bi + 1].z = m_vertices[bi + 2].z = m_vertices[bi + 3].z = m_z_offset;

			m_colors[bi + 0] = m_colors[bi + 1] = m_colors[bi + 2] = m_colors[bi + 3] = c;

			// Both branches write the same v values; only u differs, with flip mirroring the
			// texture horizontally.
			if (!flip)
			{
				m_uvs[bi + 0].x = m_cur_atlas.m_left_top[tex_index].x;
				m_uvs[bi + 1].x = m_cur_atlas.m_left_top[tex_index].x;
				m_uvs[bi + 2].x = m_cur_atlas.m_right_bottom[tex_index].x;
				m_uvs[bi + 3].x = m_cur_atlas.m_right_bottom[tex_index].x;
				m_uvs[bi + 2].y = m_cur_atlas.m_left_top[tex_index].y;
				m_uvs[bi + 3].y = m_cur_atlas.m_right_bottom[tex_index].y;
				m_uvs[bi + 0].y = m_cur_atlas.m_right_bottom[tex_index].y;
				m_uvs[bi + 1].y = m_cur_atlas.m_left_top[tex_index].y;
			}
			else
			{
				m_uvs[bi + 2].x = m_cur_atlas.m_left_top[tex_index].x;
				m_uvs[bi + 3].x = m_cur_atlas.m_left_top[tex_index].x;
				m_uvs[bi + 0].x = m_cur_atlas.m_right_bottom[tex_index].x;
				m_uvs[bi + 1].x = m_cur_atlas.m_right_bottom[tex_index].x;
				m_uvs[bi + 2].y = m_cur_atlas.m_left_top[tex_index].y;
				m_uvs[bi + 3].y = m_cur_atlas.m_right_bottom[tex_index].y;
				m_uvs[bi + 0].y = m_cur_atlas.m_right_bottom[tex_index].y;
				m_uvs[bi + 1].y = m_cur_atlas.m_left_top[tex_index].y;
			}
			m_quad_index++;
		}
	}

	// Draw corner outline quads for each flagged corner, rotated into place.
	public void DrawWavesFan(Vector2 position, float scaleh, float z, float thick, Color c, int tex_index, int corner_flags)
	{
		int starting_quad;
		Vector2 pos;

		// Each corner tests its own bit and passes on the two bits of its neighbouring edges. Bit
		// 1 uses 128 and 2, bit 4 uses 2 and 8, bit 16 uses 8 and 32, and bit 64 uses 32 and
		// 128. Each edge bit is shared by the two corners it joins. A clear edge bit means that
		// side is open.
		if ((corner_flags & 1) == 1)
		{
			// Corner cells are centred scaleh from position on both axes; with y growing downward,
			// subtracting on both axes gives the top-left cell.
			pos = position;
			pos.x -= scaleh;
			pos.y -= scaleh;
			// The top-left corner needs no turn, because DrawCornerQuad builds its shapes in that
			// orientation.
			DrawCornerQuad(pos, scaleh, z, thick, c, tex_index, (corner_flags & 128) != 128, (corner_flags & 2) != 2);
		}

		if ((corner_flags & 4) == 4)
		{
			pos = position;
			pos.x += scaleh;
			pos.y -= scaleh;
			// starting_quad is read before drawing, so PreviousQuadsRotate turns only this
			// corner's one or two quads about the corner's own centre; reading it after the draw
			// would leave an empty range.
			starting_quad = m_quad_index;
			DrawCornerQuad(pos, scaleh, z, thick, c, tex_index, (corner_flags & 2) != 2, (corner_flags & 8) != 8);
			// If the buffer is full, DrawCornerQuad writes nothing and the rotation covers zero
			// quads, so the corner is simply missing.
			PreviousQuadsRotate(starting_quad, pos, 4.712389f);
		}

		if ((corner_flags & 16) == 16)
		{
			pos = position;
			pos.x += scaleh;
			pos.y += scaleh;
			starting_quad = m_quad_index;
			DrawCornerQuad(pos, scaleh, z, thick, c, tex_index, (corner_flags & 8) != 8, (corner_flags & 32) != 32);
			PreviousQuadsRotate(starting_quad, pos, Mathf.PI);
		}

		if ((corner_flags & 64) == 64)
		{
			pos = position;
			pos.x -= scaleh;
			pos.y += scaleh;
			starting_quad = m_quad_index;
			DrawCornerQuad(pos, scaleh, z, thick, c, tex_index, (corner_flags & 32) != 32, (corner_flags & 128) != 128);
			PreviousQuadsRotate(starting_quad, pos, 1.5707964f);
		}
	}

	/// <summary>
	/// Draws one outline shape in the top-left orientation for a corner cell centred on position
	/// with half-size scale. Strips are inset scale*z from the cell centre and have half-width
	/// thick. Coordinates are in screen space with y growing downward, and which strips appear
	/// depends on the two edge flags.
	/// </summary>
	public void DrawCornerQuad(Vector2 position, float scale, float z, float thick, Color c, int tex_index, bool edge_open1, bool edge_open2)
	{
		Vector2 pos1, pos2;

		if (edge_open1)
		{
			if (edge_open2)
			{
				// Both edges open: one strip runs down from the top edge at x offset scale*z to
				// the bend at (scale*z, scale*z), and a second runs on to the left edge at y
				// offset scale*z. The bend end uses Vector2.one * thick on both strips, so they
				// share the same two diagonal corner points and join without gap or overlap.
				pos2 = Vector2.one * (scale * z);
				pos1 = Vector2.right * (scale * z);
				DrawDoubleOffsetQuad(position - scale * Vector2.up + pos1, Vector2.right * thick, position + pos2, Vector2.one * thick, c, tex_index);
				pos1 = Vector2.up * (scale * z);
				DrawDoubleOffsetQuad(position + pos2, Vector2.one * thick, position - scale * Vector2.right + pos1, Vector2.up * thick, c, tex_index);
			}
			else
			{
				// Only edge_open1: a single horizontal strip across the full cell width at y
				// offset scale*z.
				pos1 = Vector2.up * (scale * z);
				DrawDoubleOffsetQuad(position + scale * Vector2.right + pos1, Vector2.up * thick, position - scale * Vector2.right + pos1, Vector2.up * thick, c, tex_index);
			}
		}
		else
		{
			if (edge_open2)
			{
				// Only edge_open2: a single vertical strip across the full cell height at x offset
				// scale*z.
				pos1 = Vector2.right * (scale * z);
				DrawDoubleOffsetQuad(position - scale * Vector2.up + pos1, Vector2.right * thick, position + scale * Vector2.up + pos1, Vector2.right * thick, c, tex_index);
			}
			else
			{
				// Neither edge open: a strip from the right edge to the bend at (scale*z,
				// scale*z), then one from the bend to the bottom edge, again sharing the diagonal
				// bend end.
				pos2 = Vector2.one * (scale * z);
				pos1 = Vector2.up * (scale * z);
				DrawDoubleOffsetQuad(position + scale * Vector2.right + pos1, Vector2.up * thick, position + pos2, Vector2.one * thick, c, tex_index);
				pos1 = Vector2.right * (scale * z);
				DrawDoubleOffsetQuad(position + pos2, Vector2.one * thick, position + scale * Vector2.up + pos1, Vector2.right * thick, c, tex_index);
			}
		}
	}

	/// <summary>
	/// Draws a strip whose two ends are the segments c1 plus-or-minus offset1 and c2 plus-or-minus
	/// offset2, in y-down screen coordinates. The offsets are half the end widths: from (0,0) to
	/// (10,0) with both offsets (0,2), the strip is 10 long and 4 thick. Every vertex samples the
	/// horizontal middle of the sprite, and v runs from m_right_bottom.y on the minus side to
	/// m_left_top.y on the plus side. The sprite's vertical profile is thus stretched across the
	/// strip's thickness.
	/// </summary>
	public void DrawDoubleOffsetQuad(Vector2 c1, Vector2 offset1, Vector2 c2, Vector2 offset2, Color c, int tex_index)
	{
		// uv_mid is read before the capacity check, so tex_index must be a valid atlas entry even
		// when nothing will be drawn.
		Vector2 uv_mid = (m_cur_atlas.m_right_bottom[tex_index] + m_cur_atlas.m_left_top[tex_index]) * 0.5f;

		if (m_quad_index < m_num_total_quads)
		{
			int bi = m_quad_index * 4;
			m_vertices[bi + 0].x = c1.x - offset1.x;
			m_vertices[bi + 1].x = c1.x + offset1.x;
			m_vertices[bi + 2].x = c2.x + offset2.x;
			m_vertices[bi + 3].x = c2.x - offset2.x;
			// Vertex y is the negated screen y, so -c1.y + offset1.y puts corner 0 at c1 - offset1
			// in screen space, matching its x.
			m_vertices[bi + 0].y = -c1.y + offset1.y;
			m_vertices[bi + 1].y = -c1.y - offset1.y;
			m_vertices[bi + 2].y = -c2.y - offset2.y;
			m_vertices[bi + 3].y = -c2.y + offset2.y;
			m_vertices[bi + 0].z = m_vertices[bi + 1].z = m_vertices[bi + 2].z = m_vertices[bi + 3].z = m_z_offset;

			m_colors[bi + 0] = m_colors[bi + 1] = m_colors[bi + 2] = m_colors[bi + 3] = c;

			m_uvs[bi + 0].x = m_uvs[bi + 1].x = m_uvs[bi + 2].x = m_uvs[bi + 3].x = uv_mid.x;
			m_uvs[bi + 2].y = m_cur_atlas.m_left_top[tex_index].y;
			m_uvs[bi + 3].y = m_cur_atlas.m_right_bottom[tex_index].y;
			m_uvs[bi + 0].y = m_cur_atlas.m_right_bottom[tex_index].y;
			m_uvs[bi + 1].y = m_cur_atlas.m_left_top[tex_index].y;
			m_quad_index++;
		}
	}

	// Draw a fading shadow quad for each flagged corner.
	public void DrawQuadFanShadow(Vector2 position, float scale, Color c, int tex_index, int corner_flags)
	{
		// Every vertex samples uv_mid, the centre of the sprite rectangle, so each quad gets one
		// flat texture colour and its shading comes only from vertex alpha.
		Vector2 uv_mid = (m_cur_atlas.m_right_bottom[tex_index] + m_cur_atlas.m_left_top[tex_index]) * 0.5f;

		// The guard demands room for four quads before drawing any, even when fewer corner bits
		// are set. With three slots left, nothing is drawn, which keeps up to four consecutive
		// writes inside the buffers.
		if (m_quad_index < m_num_total_quads - 3)
		{
			// Each quad is one quadrant of a square of side 2*scale centred on position. bi and
			// m_quad_index advance only for set bits, so the drawn quads pack without gaps.
			int bi = m_quad_index * 4;
			if ((corner_flags & 1) == 1) // top left
			{
				m_vertices[bi + 0].x = position.x - scale;
				m_vertices[bi + 1].x = position.x - scale;
				m_vertices[bi + 2].x = position.x;
				m_vertices[bi + 3].x = position.x;
				m_vertices[bi + 0].y = -position.y;
				m_vertices[bi + 1].y = -position.y + scale;
				m_vertices[bi + 2].y = -position.y + scale;
				m_vertices[bi + 3].y = -position.y;
				m_vertices[bi + 0].z = m_vertices[bi + 1].z = m_vertices[bi + 2].z = m_vertices[bi + 3].z = m_z_offset;

				// Vertex 1 at the outer corner keeps c.a, vertex 3 at position always gets zero
				// alpha, and each edge-midpoint vertex is zeroed when its edge bit is clear.
				// Across the corners, bit 2 is the top edge, 8 the right, 32 the bottom and 128
				// the left. For flags 1|2, the top-left quad keeps alpha at its top midpoint and
				// fades at its left midpoint.
				m_colors[bi + 0] = m_colors[bi + 1] = m_colors[bi + 2] = m_colors[bi + 3] = c;
				m_colors[bi + 3].a *= 0f;
				if ((corner_flags & 2) != 2) m_colors[bi + 2].a *= 0f;
				if ((corner_flags & 128) != 128) m_colors[bi + 0].a *= 0f;

				m_uvs[bi + 0].x = m_uvs[bi + 1].x = m_uvs[bi + 2].x = m_uvs[bi + 3].x = uv_mid.x;
				m_uvs[bi + 0].y = m_uvs[bi + 1].y = m_uvs[bi + 2].y = m_uvs[bi + 3].y = uv_mid.y;
				bi += 4;
				m_quad_index++;
			}

			if ((corner_flags & 4) == 4) // top right
			{
				// Order here is top midpoint, outer corner, right midpoint, centre, keeping the
				// roles of vertices 0 to 3 used above.
				m_vertices[bi + 0].x = position.x;
				m_vertices[bi + 1].x = position.x + scale;
				m_vertices[bi + 2].x = position.x + scale;
				m_vertices[bi + 3].x = position.x;
				m_vertices[bi + 0].y = -position.y + scale;
				m_vertices[bi + 1].y = -position.y + scale;
				m_vertices[bi + 2].y = -position.y;
				m_vertices[bi + 3].y = -position.y;
				m_vertices[bi + 0].z = m_vertices[bi + 1].z = m_vertices[bi + 2].z = m_vertices[bi + 3].z = m_z_offset;

				m_colors[bi + 0] = m_colors[bi + 1] = m_colors[bi + 2] = m_colors[bi + 3] = c;
				m_colors[bi + 3].a *= 0f;
				if ((corner_flags & 8) != 8) m_colors[bi + 2].a *= 0f;
				if ((corner_flags & 2) != 2) m_colors[bi + 0].a *= 0f;

				m_uvs[bi + 0].x = m_uvs[bi + 1].x = m_uvs[bi + 2].x = m_uvs[bi + 3].x = uv_mid.x;
				m_uvs[bi + 0].y = m_uvs[bi + 1].y = m_uvs[bi + 2].y = m_uvs[bi + 3].y = uv_mid.y;
				bi += 4;
				m_quad_index++;
			}

			if ((corner_flags & 16) == 16) // bottom right
			{
				// Order here is right midpoint, outer corner, bottom midpoint, centre.
				m_vertices[bi + 0].x = position.x + scale;
				m_vertices[bi + 1].x = position.x + scale;
				m_vertices[bi + 2].x = position.x;
				m_vertices[bi + 3].x = position.x;
				m_vertices[bi + 0].y = -position.y;
				m_vertices[bi + 1].y = -position.y - scale;
				m_vertices[bi + 2].y = -position.y - scale;
				m_vertices[bi + 3].y = -position.y;
				m_vertices[bi + 0].z = m_vertices[bi + 1].z = m_vertices[bi + 2].z = m_vertices[bi + 3].z = m_z_offset;

				m_colors[bi + 0] = m_colors[bi + 1] = m_colors[bi + 2] = m_colors[bi + 3] = c;
				m_colors[bi + 3].a *= 0f;
				if ((corner_flags & 32) != 32) m_colors[bi + 2].a *= 0f;
				if ((corner_flags & 8) != 8) m_colors[bi + 0].a *= 0f;

				m_uvs[bi + 0].x = m_uvs[bi + 1].x = m_uvs[bi + 2].x = m_uvs[bi + 3].x = uv_mid.x;
				m_uvs[bi + 0].y = m_uvs[bi + 1].y = m_uvs[bi + 2].y = m_uvs[bi + 3].y = uv_mid.y;
				bi += 4;
				m_quad_index++;
			}

			if ((corner_flags & 64) == 64) // bottom left
			{
				// Order here is bottom midpoint, outer corner, left midpoint, centre.
				m_vertices[bi + 0].x = position.x;
				m_vertices[bi + 1].x = position.x - scale;
				m_vertices[bi + 2].x = position.x - scale;
				m_vertices[bi + 3].x = position.x;
				m_vertices[bi + 0].y = -position.y - scale;
				m_vertices[bi + 1].y = -position.y - scale;
				m_vertices[bi + 2].y = -position.y;
				m_vertices[bi + 3].y = -position.y;
				m_vertices[bi + 0].z = m_vertices[bi + 1].z = m_vertices[bi + 2].z = m_vertices[bi + 3].z = m_z_offset;

				m_colors[bi + 0] = m_colors[bi + 1] = m_colors[bi + 2] = m_colors[bi + 3] = c;
				m_colors[bi + 3].a *= 0f;
				if ((corner_flags & 128) != 128) m_colors[bi + 2].a *= 0f;
				if ((corner_flags & 32) != 32) m_colors[bi + 0].a *= 0f;

				m_uvs[bi + 0].x = m_uvs[bi + 1].x = m_uvs[bi + 2].x = m_uvs[bi + 3].x = uv_mid.x;
				m_uvs[bi + 0].y = m_uvs[bi + 1].y = m_uvs[bi + 2].y = m_uvs[bi + 3].y = uv_mid.y;
				bi += 4;
				m_quad_index++;
			}
		}
	}

	/// <summary>
	/// Turns every quad drawn since first_quad by rad about pivot (screen position). The turn is
	/// counter-clockwise in vertex space (y up), so DrawWavesFan's top-left corner shape turned by
	/// 3*pi/2, pi and pi/2 lands on the top-right, bottom-right and bottom-left corners.
	/// </summary>
	public void PreviousQuadsRotate(int first_quad, Vector2 pivot, float rad)
	{
		float sine = Mathf.Sin(rad);
		float cosine = Mathf.Cos(rad);
		float px = pivot.x;
		// The pivot y is negated like every stored vertex y, so the turn happens in the same y-up
		// space as the buffer.
		float py = -pivot.y;

		// The range covers only quads actually written since first_quad; if the buffer filled up,
		// dropped quads never entered m_vertices and are not touched.
		for (int i = first_quad * 4; i < m_quad_index * 4; i++)
		{
			float x = m_vertices[i].x - px;
			float y = m_vertices[i].y - py;
			// Standard turn about the pivot: for rad pi/2, a vertex one unit right of the pivot,
			// offset (1,0), moves to one unit above it, offset (0,1).
			m_vertices[i].x = px + cosine * x - sine * y;
			m_vertices[i].y = py + sine * x + cosine * y;
		}
	}
}
}
