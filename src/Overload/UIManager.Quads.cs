/*
 * Writes one textured quad, or three for the vertical bar, into the shared m_vertices, m_colors
 * and m_uvs arrays, then advances m_quad_index. Each quad uses four consecutive entries starting
 * at m_quad_index * 4. Every method first checks m_quad_index against the capacity
 * m_num_total_quads and returns without writing anything when no room is left, so extra quads are
 * silently dropped. Texture coordinates come from the m_left_top and m_right_bottom corner tables
 * of m_cur_atlas, indexed by tex_index. The variants differ only in rotation, depth, alpha
 * override, edge fades, mirroring, cropping, or splitting one sprite into a stretchable bar.
 */
using UnityEngine;
using UnityEngine.UI;
using Rewired;

namespace Overload
{
    // Queues up textured quads into shared vertex, uv and color buffers so they
    // can be drawn together in batches
    public partial class UIManager
    {
        /// <summary>
        /// Builds a rotated quad like DrawQuadRotatedFaded, but the fade is limited to the left or
        /// right edge. One edge's vertices get alpha 0 while the other keeps c.a. Interpolating
        /// vertex colors across the quad then gives a gradient from transparent to opaque. The fade
        /// is applied in the quad's own frame, so after rotation the faded edge turns with the
        /// quad.
        /// </summary>
        public void DrawQuadRotatedFadedLR(Vector2 position, Vector2 scale, float rotation, Color c, int tex_index, bool fade_left)
        {
            // this method is similar to the original quad-making function
            // the difference here is that it fades one side of the quad.
            if (m_quad_index >= m_num_total_quads)
                return;

            // The corner offsets (±scale.x, ±scale.y) are rotated by this sine and cosine. With
            // rotation 0, sine is 0 and cosine is 1, so the corners reduce to those of DrawQuad.
            float sine = Mathf.Sin(rotation);
            float cosine = Mathf.Cos(rotation);

            // Each quad owns four consecutive slots in all three arrays. For example, quad 5 uses
            // entries 20 to 23.
            int index = m_quad_index * 4;		// vertices --> index

            // Before rotation the vertices are ordered 0 lower-left, 1 upper-left, 2 upper-right
            // and 3 lower-right. position.y is negated, so a larger position.y moves the quad down
            // in vertex space. For example, at rotation pi/2 (sine 1, cosine 0), vertex 0 ends up
            // at (position.x - scale.y, -position.y + scale.x).
            m_vertices[index + 0].x = position.x - (cosine * scale.x) - (sine * scale.y);		// vertex 0's x position
            m_vertices[index + 1].x = position.x - (cosine * scale.x) + (sine * scale.y);
            m_vertices[index + 2].x = position.x + (cosine * scale.x) + (sine * scale.y);
            m_vertices[index + 3].x = position.x + (cosine * scale.x) - (sine * scale.y);
            m_vertices[index + 0].y = -position.y - (cosine * scale.y) + (sine * scale.x);		// vertex 0's y position
            m_vertices[index + 1].y = -position.y + (cosine * scale.y) + (sine * scale.x);
            m_vertices[index + 2].y = -position.y + (cosine * scale.y) - (sine * scale.x);
            m_vertices[index + 3].y = -position.y - (cosine * scale.y) - (sine * scale.x);
            // Every vertex gets the same z, so the quad lies flat at m_z_offset.
            m_vertices[index + 0].z = m_vertices[index + 1].z = m_vertices[index + 2].z = m_vertices[index + 3].z = m_z_offset; // z offset

            // the colors of each vert on the quad will be the same
            m_colors[index + 0] = m_colors[index + 1] = m_colors[index + 2] = m_colors[index + 3] = c;

            // this step causes the quad to be either fully faded to the left or right
            if (fade_left)
            {
                // Vertices 0 and 1 form the left edge in the quad's unrotated frame.
                m_colors[index + 0].a = 0;
                m_colors[index + 1].a = 0;
            }
            else
            {
                // Vertices 2 and 3 form the right edge in the quad's unrotated frame.
                m_colors[index + 2].a = 0;
                m_colors[index + 3].a = 0;
            }

            // uv0
            m_uvs[index + 0].x = m_cur_atlas.m_left_top[tex_index].x;
            // The left vertices 0 and 1 take the atlas left u, and the right vertices 2 and 3 take
            // the right u.
            m_uvs[index + 1].x = m_cur_atlas.m_left_top[tex_index].x;
            m_uvs[index + 2].x = m_cur_atlas.m_right_bottom[tex_index].x;
            m_uvs[index + 3].x = m_cur_atlas.m_right_bottom[tex_index].x;
            // The lower vertices 0 and 3 take m_right_bottom.y and the upper vertices 1 and 2 take
            // m_left_top.y. This puts the atlas left-top corner on the upper-left vertex 1 and the
            // sprite draws upright.
            m_uvs[index + 2].y = m_cur_atlas.m_left_top[tex_index].y;
            m_uvs[index + 3].y = m_cur_atlas.m_right_bottom[tex_index].y;
            m_uvs[index + 0].y = m_cur_atlas.m_right_bottom[tex_index].y;
            m_uvs[index + 1].y = m_cur_atlas.m_left_top[tex_index].y;

            // now that the vertices of the quad use this texture the quad index can be increased
            m_quad_index++;
        }

        /// <summary>
        /// Uses the same rotated corner math and UV layout as DrawQuadRotatedFadedLR, without the
        /// fade. The extra depth argument shifts the quad along z relative to m_z_offset, so quads
        /// can be layered in front of or behind others drawn in the same pass.
        /// </summary>
        public void DrawQuadRotatedDepth(Vector2 position, float depth, Vector2 scale, float rotation, Color c, int tex_index)
        {
            // much like the first quad method, but the quads can have a z depth
            if (m_quad_index >= m_num_total_quads)
                return;


            float sine = Mathf.Sin(rotation);
            float cosine = Mathf.Cos(rotation);

            int index = m_quad_index * 4;
            m_vertices[index + 0].x = position.x - (cosine * scale.x) - (sine * scale.y);
            m_vertices[index + 1].x = position.x - (cosine * scale.x) + (sine * scale.y);
            m_vertices[index + 2].x = position.x + (cosine * scale.x) + (sine * scale.y);
            m_vertices[index + 3].x = position.x + (cosine * scale.x) - (sine * scale.y);
            m_vertices[index + 0].y = -position.y - (cosine * scale.y) + (sine * scale.x);
            m_vertices[index + 1].y = -position.y + (cosine * scale.y) + (sine * scale.x);
            m_vertices[index + 2].y = -position.y + (cosine * scale.y) - (sine * scale.x);
            m_vertices[index + 3].y = -position.y - (cosine * scale.y) - (sine * scale.x);
            // depth is added to m_z_offset rather than replacing it. A depth of 0 gives the same z
            // as the other methods.
            m_vertices[index + 0].z = m_vertices[index + 1].z = m_vertices[index + 2].z = m_vertices[index + 3].z = depth + m_z_offset;

            m_colors[index + 0] = m_colors[index + 1] = m_colors[index + 2] = m_colors[index + 3] = c;

            // uv0
            m_uvs[index + 0].x = m_cur_atlas.m_left_top[tex_index].x;
            m_uvs[index + 1].x = m_cur_atlas.m_left_top[tex_index].x;
            m_uvs[index + 2].x = m_cur_atlas.m_right_bottom[tex_index].x;
            m_uvs[index + 3].x = m_cur_atlas.m_right_bottom[tex_index].x;
            m_uvs[index + 2].y = m_cur_atlas.m_left_top[tex_index].y;
            m_uvs[index + 3].y = m_cur_atlas.m_right_bottom[tex_index].y;
            m_uvs[index + 0].y = m_cur_atlas.m_right_bottom[tex_index].y;
            m_uvs[index + 1].y = m_cur_atlas.m_left_top[tex_index].y;

            // The counter is advanced only after all four vertices, colors and UVs are written, so
            // the next call starts at the following four slots.
            m_quad_index++;
        }

        /// <summary>
        /// Writes an axis-aligned quad that uses c exactly as given, including its alpha. It
        /// applies no rotation or depth. scale holds half-extents, so the quad is 2 * scale.x wide
        /// and 2 * scale.y tall.
        /// </summary>
        public void DrawQuad(Vector2 position, Vector2 scale, Color c, int tex_index)
        {
            // an even more basic draw quad call, no rotation or z depth
            if (m_quad_index >= m_num_total_quads)
                return;

            // vertex
            int index = m_quad_index * 4;
            // For example, with position (10, 5) and scale (4, 2), x runs from 6 to 14 and y from
            // -7 to -3, because y is negated.
            m_vertices[index + 0].x = position.x - scale.x;
            m_vertices[index + 1].x = position.x - scale.x;
            m_vertices[index + 2].x = position.x + scale.x;
            m_vertices[index + 3].x = position.x + scale.x;
            m_vertices[index + 0].y = -position.y - scale.y;
            m_vertices[index + 1].y = -position.y + scale.y;
            m_vertices[index + 2].y = -position.y + scale.y;
            m_vertices[index + 3].y = -position.y - scale.y;

            m_vertices[index + 0].z = m_vertices[index + 1].z = m_vertices[index + 2].z = m_vertices[index + 3].z = m_z_offset;

            // color
            m_colors[index + 0] = m_colors[index + 1] = m_colors[index + 2] = m_colors[index + 3] = c;

            // uv0
            m_uvs[index + 0].x = m_cur_atlas.m_left_top[tex_index].x;
            m_uvs[index + 1].x = m_cur_atlas.m_left_top[tex_index].x;
            m_uvs[index + 2].x = m_cur_atlas.m_right_bottom[tex_index].x;
            m_uvs[index + 3].x = m_cur_atlas.m_right_bottom[tex_index].x;
            m_uvs[index + 2].y = m_cur_atlas.m_left_top[tex_index].y;
            m_uvs[index + 3].y = m_cur_atlas.m_right_bottom[tex_index].y;
            m_uvs[index + 0].y = m_cur_atlas.m_right_bottom[tex_index].y;
            m_uvs[index + 1].y = m_cur_atlas.m_left_top[tex_index].y;

            m_quad_index++;

        }

        /// <summary>
        /// Works like DrawQuad, but takes the half-width w and half-height h as separate floats.
        /// The alpha argument a replaces whatever alpha c carried, so callers can fade a sprite
        /// without building a new color.
        /// </summary>
        public void DrawQuadUI(Vector2 position, float w, float h, Color c, float a, int tex_index)
        {
            // same as the last function for drawing quads, but the alpha can be adjusted on this one
            if (m_quad_index >= m_num_total_quads)
                return;

            // Color is a value type, so this changes only the local copy and the caller's color is
            // untouched.
            c.a = a;

            int index = m_quad_index * 4;

            m_vertices[index + 0].x = position.x - w;
            m_vertices[index + 1].x = position.x - w;
            m_vertices[index + 2].x = position.x + w;
            m_vertices[index + 3].x = position.x + w;
            m_vertices[index + 0].y = -position.y - h;
            m_vertices[index + 1].y = -position.y + h;
            m_vertices[index + 2].y = -position.y + h;
            m_vertices[index + 3].y = -position.y - h;
            m_vertices[index + 0].z = m_vertices[index + 1].z = m_vertices[index + 2].z = m_vertices[index + 3].z = m_z_offset;

            m_colors[index + 0] = m_colors[index + 1] = m_colors[index + 2] = m_colors[index + 3] = c;

            // uv0
            m_uvs[index + 0].x = m_cur_atlas.m_left_top[tex_index].x;
            m_uvs[index + 1].x = m_cur_atlas.m_left_top[tex_index].x;
            m_uvs[index + 2].x = m_cur_atlas.m_right_bottom[tex_index].x;
            m_uvs[index + 3].x = m_cur_atlas.m_right_bottom[tex_index].x;
            m_uvs[index + 2].y = m_cur_atlas.m_left_top[tex_index].y;
            m_uvs[index + 3].y = m_cur_atlas.m_right_bottom[tex_index].y;
            m_uvs[index + 0].y = m_cur_atlas.m_right_bottom[tex_index].y;
            m_uvs[index + 1].y = m_cur_atlas.m_left_top[tex_index].y;

            m_quad_index++;
        }

        /// <summary>
        /// Combines the rotation of DrawQuadRotatedFadedLR with the w/h half-extents and alpha
        /// override of DrawQuadUI. DrawQuadUIRotatedMaybeFlip calls this method when flip is false.
        /// </summary>
        public void DrawQuadUIRotated(Vector2 position, float w, float h, float rotation, Color c, float a, int tex_index)
        {
            // draws a rotated quad of half-width w and half-height h with the given alpha
            if (m_quad_index >= m_num_total_quads)
                return;

            float sine = Mathf.Sin(rotation);
            float cosine = Mathf.Cos(rotation);

            c.a = a;

            int index = m_quad_index * 4;

            // each quad has 4 vertices, which are the corners of the image being drawn on the screen.
            // the vertex positions are determined by the offset position (position), the width (w) and the height (h)
            m_vertices[index + 0].x = position.x - (cosine * w) - (sine * h);
            m_vertices[index + 1].x = position.x - (cosine * w) + (sine * h);
            m_vertices[index + 2].x = position.x + (cosine * w) + (sine * h);
            m_vertices[index + 3].x = position.x + (cosine * w) - (sine * h);
            m_vertices[index + 0].y = -position.y - (cosine * h) + (sine * w);
            m_vertices[index + 1].y = -position.y + (cosine * h) + (sine * w);
            m_vertices[index + 2].y = -position.y + (cosine * h) - (sine * w);
            m_vertices[index + 3].y = -position.y - (cosine * h) - (sine * w);
            m_vertices[index + 0].z = m_vertices[index + 1].z = m_vertices[index + 2].z = m_vertices[index + 3].z = m_z_offset;

            m_colors[index + 0] = m_colors[index + 1] = m_colors[index + 2] = m_colors[index + 3] = c;

            // the uv coords come from the top left and bottom right corner of the image in the atlas
            // uv0
            m_uvs[index + 0].x = m_cur_atlas.m_left_top[tex_index].x;
            m_uvs[index + 1].x = m_cur_atlas.m_left_top[tex_index].x;
            m_uvs[index + 2].x = m_cur_atlas.m_right_bottom[tex_index].x;
            m_uvs[index + 3].x = m_cur_atlas.m_right_bottom[tex_index].x;
            m_uvs[index + 2].y = m_cur_atlas.m_left_top[tex_index].y;
            m_uvs[index + 3].y = m_cur_atlas.m_right_bottom[tex_index].y;
            m_uvs[index + 0].y = m_cur_atlas.m_right_bottom[tex_index].y;
            m_uvs[index + 1].y = m_cur_atlas.m_left_top[tex_index].y;

            m_quad_index++;
        }

        /// <summary>
        /// Draws a rotated quad sized from a single half-width szx, deriving the half-height from
        /// the sprite's pixel aspect ratio in m_sprite_size. A wide or tall sprite therefore keeps
        /// its proportions at any size. It also takes an alpha override a.
        /// </summary>
        public void DrawQuadXS(Vector2 position, float szx, float rotation, Color c, float a, int tex_index)
        {
            // works based off an x size, the height follows the sprite's aspect ratio
            float w = szx;
            // For example, a sprite of 64 by 32 with szx 10 gives h = 10 * (32 / 64) = 5. The
            // atlas is read here, before the capacity check, so tex_index must be a valid index
            // even when the quad is then dropped.
            float h = szx * (m_cur_atlas.m_sprite_size[tex_index].y / m_cur_atlas.m_sprite_size[tex_index].x);
            
            if (m_quad_index >= m_num_total_quads)
                return;

            float sine = Mathf.Sin(rotation);
            float cosine = Mathf.Cos(rotation);

            // The override is applied to the local color copy before the copy is stored into all
            // four vertices.
            c.a = a;

            int index = m_quad_index * 4;

            m_vertices[index + 0].x = position.x - (cosine * w) - (sine * h);
            m_vertices[index + 1].x = position.x - (cosine * w) + (sine * h);
            m_vertices[index + 2].x = position.x + (cosine * w) + (sine * h);
            m_vertices[index + 3].x = position.x + (cosine * w) - (sine * h);
            m_vertices[index + 0].y = -position.y - (cosine * h) + (sine * w);
            m_vertices[index + 1].y = -position.y + (cosine * h) + (sine * w);
            m_vertices[index + 2].y = -position.y + (cosine * h) - (sine * w);
            m_vertices[index + 3].y = -position.y - (cosine * h) - (sine * w);
            m_vertices[index + 0].z = m_vertices[index + 1].z = m_vertices[index + 2].z = m_vertices[index + 3].z = m_z_offset;
            m_colors[index + 0] = m_colors[index + 1] = m_colors[index + 2] = m_colors[index + 3] = c;

            // uv0
            m_uvs[index + 0].x = m_cur_atlas.m_left_top[tex_index].x;
            m_uvs[index + 1].x = m_cur_atlas.m_left_top[tex_index].x;
            m_uvs[index + 2].x = m_cur_atlas.m_right_bottom[tex_index].x;
            m_uvs[index + 3].x = m_cur_atlas.m_right_bottom[tex_index].x;
            m_uvs[index + 2].y = m_cur_atlas.m_left_top[tex_index].y;
            m_uvs[index + 3].y = m_cur_atlas.m_right_bottom[tex_index].y;
            m_uvs[index + 0].y = m_cur_atlas.m_right_bottom[tex_index].y;
            m_uvs[index + 1].y = m_cur_atlas.m_left_top[tex_index].y;

            m_quad_index++;
        }

        /// <summary>
        /// Draws a rotated quad whose UV rectangle is scaled about the sprite's center by inner,
        /// while the on-screen size stays w by h. With inner 1 the whole sprite shows. Values below
        /// 1 zoom into the middle of the sprite, and values above 1 reach past its edges into
        /// neighbouring atlas space. For example, with left_top.x 0.2 and right_bottom.x 0.6 the
        /// center is 0.4, and inner 0.5 gives u from 0.3 to 0.5.
        /// </summary>
        public void DrawQuadUIRotatedInner(Vector2 position, float w, float h, float rotation, Color c, float a, int tex_index, float inner = 1.0f)
        {
            // this method allows the inner part of the draw quad call to be adjusted through the uvs, the whole image doesn't need to be shown
            // at once

            // get the uv coords based off the texture index
            Vector2 left_top = m_cur_atlas.m_left_top[tex_index];
            Vector2 right_bottom = m_cur_atlas.m_right_bottom[tex_index];

            // works out the center points
            Vector2 center = (left_top + right_bottom) * 0.5f;

            // checks which parts are considered the "inner" and what isn't
            left_top	= center - (center - left_top) * inner;
            // right_bottom is pulled toward the center by the same factor, so the cropped
            // rectangle stays centered on the sprite. An inner of 0 collapses both corners onto
            // the center, so one texel is stretched across the whole quad.
            right_bottom= center - (center - right_bottom) * inner;

            // The UV corners are computed before this capacity check, so the atlas lookups run
            // even when the quad is discarded.
            if (m_quad_index >= m_num_total_quads)
                return;

            float sine	= Mathf.Sin(rotation);
            float cosine	= Mathf.Cos(rotation);

            c.a = a;

            int index = m_quad_index * 4;

            m_vertices[index + 0].x = position.x - (cosine * w) - (sine * h);
            m_vertices[index + 1].x = position.x - (cosine * w) + (sine * h);
            m_vertices[index + 2].x = position.x + (cosine * w) + (sine * h);
            m_vertices[index + 3].x = position.x + (cosine * w) - (sine * h);
            m_vertices[index + 0].y = -position.y - (cosine * h) + (sine * w);
            m_vertices[index + 1].y = -position.y + (cosine * h) + (sine * w);
            m_vertices[index + 2].y = -position.y + (cosine * h) - (sine * w);
            m_vertices[index + 3].y = -position.y - (cosine * h) - (sine * w);
            m_vertices[index + 0].z = m_vertices[index + 1].z = m_vertices[index + 2].z = m_vertices[index + 3].z = m_z_offset;

            m_colors[index + 0] = m_colors[index + 1] = m_colors[index + 2] = m_colors[index + 3] = c;

            // uv0
            m_uvs[index + 0].x = left_top.x;
            // The shrunken corners are used here in place of the raw atlas tables, keeping the
            // same vertex-to-UV assignment as the other methods.
            m_uvs[index + 1].x = left_top.x;
            m_uvs[index + 2].x = right_bottom.x;
            m_uvs[index + 3].x = right_bottom.x;
            m_uvs[index + 2].y = left_top.y;
            m_uvs[index + 3].y = right_bottom.y;
            m_uvs[index + 0].y = right_bottom.y;
            m_uvs[index + 1].y = left_top.y;

            m_quad_index++;
        }

        /// <summary>
        /// Unrotated counterpart of DrawQuadUIRotatedInner. It uses the same center-scaled UV
        /// rectangle, the same w/h half-extents and the same alpha override.
        /// </summary>
        public void DrawQuadUIInner(Vector2 position, float w, float h, Color c, float a, int tex_index, float inner = 1.0f)
        {
            // similar to previous draw quad, but for unrotated quads
            var left_top = m_cur_atlas.m_left_top[tex_index];
            var right_bottom = m_cur_atlas.m_right_bottom[tex_index];

            var center = (left_top + right_bottom) * 0.5f;
            // For example, a sprite spanning v 0.0 to 0.4 has its center at 0.2. With inner 0.5
            // this gives 0.1 to 0.3, which is the middle half of the sprite on each axis.
            left_top = center - (center - left_top) * inner;
            right_bottom = center - (center - right_bottom) * inner;

            if (m_quad_index >= m_num_total_quads)
                return;

            c.a = a;

            var index = m_quad_index * 4;

            m_vertices[index + 0].x = position.x - w;
            m_vertices[index + 1].x = position.x - w;
            m_vertices[index + 2].x = position.x + w;
            m_vertices[index + 3].x = position.x + w;
            m_vertices[index + 0].y = -position.y - h;
            m_vertices[index + 1].y = -position.y + h;
            m_vertices[index + 2].y = -position.y + h;
            m_vertices[index + 3].y = -position.y - h;
            m_vertices[index + 0].z = m_vertices[index + 1].z = m_vertices[index + 2].z = m_vertices[index + 3].z = m_z_offset;

            m_colors[index + 0] = m_colors[index + 1] = m_colors[index + 2] = m_colors[index + 3] = c;

            // uv0
            m_uvs[index + 0].x = left_top.x;
            m_uvs[index + 1].x = left_top.x;
            m_uvs[index + 2].x = right_bottom.x;
            m_uvs[index + 3].x = right_bottom.x;
            m_uvs[index + 2].y = left_top.y;
            m_uvs[index + 3].y = right_bottom.y;
            m_uvs[index + 0].y = right_bottom.y;
            m_uvs[index + 1].y = left_top.y;

            m_quad_index++;
        }

        /// <summary>
        /// Same geometry and alpha handling as DrawQuadUIRotated, but with the u coordinates
        /// exchanged between the left and right vertices. The sprite is therefore mirrored left to
        /// right within the quad's own frame, before rotation applies.
        /// </summary>
        public void DrawQuadUIRotatedFlip(Vector2 position, float w, float h, float rotation, Color c, float a, int tex_index)
        {
            // same as DrawQuadUIRotated, but the image is mirrored horizontally
            if (m_quad_index >= m_num_total_quads)
                return;

            float sine	= Mathf.Sin(rotation);
            float cosine	= Mathf.Cos(rotation);

            c.a	= a;
            int index = m_quad_index * 4;

            m_vertices[index + 0].x = position.x - (cosine * w) - (sine * h);
            m_vertices[index + 1].x = position.x - (cosine * w) + (sine * h);
            m_vertices[index + 2].x = position.x + (cosine * w) + (sine * h);
            m_vertices[index + 3].x = position.x + (cosine * w) - (sine * h);
            m_vertices[index + 0].y = -position.y - (cosine * h) + (sine * w);
            m_vertices[index + 1].y = -position.y + (cosine * h) + (sine * w);
            m_vertices[index + 2].y = -position.y + (cosine * h) - (sine * w);
            m_vertices[index + 3].y = -position.y - (cosine * h) - (sine * w);
            m_vertices[index + 0].z = m_vertices[index + 1].z = m_vertices[index + 2].z = m_vertices[index + 3].z = m_z_offset;

            m_colors[index + 0] = m_colors[index + 1] = m_colors[index + 2] = m_colors[index + 3] = c;

            // these are swapped to flip the images around in certain places.
            m_uvs[index + 2].x = m_cur_atlas.m_left_top[tex_index].x;
            m_uvs[index + 3].x = m_cur_atlas.m_left_top[tex_index].x;
            // The left vertices 0 and 1 now take the right u and the right vertices take the left
            // u. The v assignments below are unchanged, so only the horizontal direction is
            // mirrored.
            m_uvs[index + 0].x = m_cur_atlas.m_right_bottom[tex_index].x;
            m_uvs[index + 1].x = m_cur_atlas.m_right_bottom[tex_index].x;
            m_uvs[index + 2].y = m_cur_atlas.m_left_top[tex_index].y;
            m_uvs[index + 3].y = m_cur_atlas.m_right_bottom[tex_index].y;
            m_uvs[index + 0].y = m_cur_atlas.m_right_bottom[tex_index].y;
            m_uvs[index + 1].y = m_cur_atlas.m_left_top[tex_index].y;

            m_quad_index++;
        }

        /// <summary>
        /// Chooses between the mirrored and normal rotated quad. Each target does its own capacity
        /// check, so this method adds at most one quad.
        /// </summary>
        public void DrawQuadUIRotatedMaybeFlip(Vector2 position, float w, float h, float rotation, Color c, float a, int tex_index, bool flip)
        {
            // draws either the flipped or the normal rotated quad

            if (flip)
                DrawQuadUIRotatedFlip(position, w, h, rotation, c, a, tex_index);
            else
                DrawQuadUIRotated(position, w, h, rotation, c, a, tex_index);
        }

        /// <summary>
        /// Builds a vertical bar from three quads sharing one sprite. The bottom cap takes the
        /// lower half of the sprite and the top cap the upper half, each scale.y tall. Between them
        /// a middle quad of the given height samples only the sprite's center row, so it stretches
        /// without distorting the caps. The capacity check requires three free slots. For example,
        /// with room for 100 quads, an index of 97 writes quads 97 to 99, while 98 returns without
        /// drawing anything.
        /// </summary>
        public void DrawBarVertical(Vector2 position, Vector2 scale, float height, Color c, int tex_index)
        {
            // draws a vertical bar out of three quads, the middle part is stretched to the given height
            //draw bottom part of bar
            if (m_quad_index >= m_num_total_quads - 2)
                return;

            int index = m_quad_index * 4;

            m_vertices[index + 0].x = position.x - scale.x;
            m_vertices[index + 1].x = position.x - scale.x;
            m_vertices[index + 2].x = position.x + scale.x;
            m_vertices[index + 3].x = position.x + scale.x;
            // The bottom cap spans from -position.y - scale.y up to -position.y, so position marks
            // where the stretched section begins.
            m_vertices[index + 0].y = -position.y - scale.y;
            m_vertices[index + 1].y = -position.y;
            m_vertices[index + 2].y = -position.y;
            m_vertices[index + 3].y = -position.y - scale.y;
            m_vertices[index + 0].z = m_vertices[index + 1].z = m_vertices[index + 2].z = m_vertices[index + 3].z = m_z_offset;

            m_colors[index + 0] = m_colors[index + 1] = m_colors[index + 2] = m_colors[index + 3] = c;

            // uv0
            m_uvs[index + 0].x = m_cur_atlas.m_left_top[tex_index].x;
            m_uvs[index + 1].x = m_cur_atlas.m_left_top[tex_index].x;
            m_uvs[index + 2].x = m_cur_atlas.m_right_bottom[tex_index].x;
            m_uvs[index + 3].x = m_cur_atlas.m_right_bottom[tex_index].x;
            // The cap's upper vertices sample the vertical midpoint of the sprite, so the bottom
            // cap shows only its lower half.
            m_uvs[index + 2].y = (m_cur_atlas.m_left_top[tex_index].y + m_cur_atlas.m_right_bottom[tex_index].y) * 0.5f;
            m_uvs[index + 3].y = m_cur_atlas.m_right_bottom[tex_index].y;
            m_uvs[index + 0].y = m_cur_atlas.m_right_bottom[tex_index].y;
            // Vertex 1 shares the midpoint with vertex 2, so the cap's top edge is level in
            // texture space.
            m_uvs[index + 1].y = m_uvs[index + 2].y;

            m_quad_index++;

            //draw middle part of bar
            index = m_quad_index * 4;

            m_vertices[index + 0].x = position.x - scale.x;
            m_vertices[index + 1].x = position.x - scale.x;
            m_vertices[index + 2].x = position.x + scale.x;
            m_vertices[index + 3].x = position.x + scale.x;
            m_vertices[index + 0].y = -position.y;
            // The middle quad rises by height from the cap's top edge. A height of 0 makes it
            // degenerate, and the two caps then meet directly.
            m_vertices[index + 1].y = -position.y + height;
            m_vertices[index + 2].y = -position.y + height;
            m_vertices[index + 3].y = -position.y;
            m_vertices[index + 0].z = m_vertices[index + 1].z = m_vertices[index + 2].z = m_vertices[index + 3].z = m_z_offset;

            m_colors[index + 0] = m_colors[index + 1] = m_colors[index + 2] = m_colors[index + 3] = c;

            // uv0
            m_uvs[index + 0].x = m_cur_atlas.m_left_top[tex_index].x;
            m_uvs[index + 1].x = m_cur_atlas.m_left_top[tex_index].x;
            m_uvs[index + 2].x = m_cur_atlas.m_right_bottom[tex_index].x;
            m_uvs[index + 3].x = m_cur_atlas.m_right_bottom[tex_index].x;
            // All four v values are the same midpoint. The middle section therefore repeats one
            // texture row over its whole height instead of squashing the sprite.
            m_uvs[index + 2].y = (m_cur_atlas.m_left_top[tex_index].y + m_cur_atlas.m_right_bottom[tex_index].y) * 0.5f;
            m_uvs[index + 3].y = m_uvs[index + 2].y;
            m_uvs[index + 0].y = m_uvs[index + 2].y;
            m_uvs[index + 1].y = m_uvs[index + 2].y;

            m_quad_index++;

            // draws top  part of the bar
            index = m_quad_index * 4;

            m_vertices[index + 0].x = position.x - scale.x;
            m_vertices[index + 1].x = position.x - scale.x;
            m_vertices[index + 2].x = position.x + scale.x;
            m_vertices[index + 3].x = position.x + scale.x;
            // The top cap starts where the middle section ends, at -position.y + height, and
            // extends scale.y further up.
            m_vertices[index + 0].y = -position.y + height;
            m_vertices[index + 1].y = -position.y + height + scale.y;
            m_vertices[index + 2].y = -position.y + height + scale.y;
            m_vertices[index + 3].y = -position.y + height;
            m_vertices[index + 0].z = m_vertices[index + 1].z = m_vertices[index + 2].z = m_vertices[index + 3].z = m_z_offset;

            m_colors[index + 0] = m_colors[index + 1] = m_colors[index + 2] = m_colors[index + 3] = c;

            // uv0
            m_uvs[index + 0].x = m_cur_atlas.m_left_top[tex_index].x;
            m_uvs[index + 1].x = m_cur_atlas.m_left_top[tex_index].x;
            m_uvs[index + 2].x = m_cur_atlas.m_right_bottom[tex_index].x;
            m_uvs[index + 3].x = m_cur_atlas.m_right_bottom[tex_index].x;
            m_uvs[index + 2].y = m_cur_atlas.m_left_top[tex_index].y;
            // The lower vertices of the top cap sample the midpoint and the upper ones sample
            // m_left_top.y, so the cap shows the sprite's upper half.
            m_uvs[index + 3].y = (m_cur_atlas.m_left_top[tex_index].y + m_cur_atlas.m_right_bottom[tex_index].y) * 0.5f;
            m_uvs[index + 0].y = m_uvs[index + 3].y;
            m_uvs[index + 1].y = m_cur_atlas.m_left_top[tex_index].y;

            // This third increment leaves m_quad_index three past its value on entry.
            m_quad_index++;
        }

        /// <summary>
        /// Draws a rotated quad with one edge faded to alpha 0, selected by dir, in the quad's
        /// unrotated frame. The remaining vertices keep c's alpha.
        /// </summary>
        public void DrawQuadRotatedFaded(Vector2 position, Vector2 scale, float rotation, Color c, int tex_index, int dir)
        {
            // this method does the same job as the others, but for fading the images in and out in a corner, it has 4 different directions
            // defined by the dir variable
            if (m_quad_index >= m_num_total_quads)
                return;

            float sine = Mathf.Sin(rotation);
            float cosine = Mathf.Cos(rotation);

            int index = m_quad_index * 4;
            m_vertices[index + 0].x = position.x - (cosine * scale.x) - (sine * scale.y);
            m_vertices[index + 1].x = position.x - (cosine * scale.x) + (sine * scale.y);
            m_vertices[index + 2].x = position.x + (cosine * scale.x) + (sine * scale.y);
            m_vertices[index + 3].x = position.x + (cosine * scale.x) - (sine * scale.y);
            m_vertices[index + 0].y = -position.y - (cosine * scale.y) + (sine * scale.x);
            m_vertices[index + 1].y = -position.y + (cosine * scale.y) + (sine * scale.x);
            m_vertices[index + 2].y = -position.y + (cosine * scale.y) - (sine * scale.x);
            m_vertices[index + 3].y = -position.y - (cosine * scale.y) - (sine * scale.x);
            m_vertices[index + 0].z = m_vertices[index + 1].z = m_vertices[index + 2].z = m_vertices[index + 3].z = m_z_offset;

            m_colors[index + 0] = m_colors[index + 1] = m_colors[index + 2] = m_colors[index + 3] = c;

            // set alpha for corners of quads
            switch (dir)
            {
                // Cases: dir 0 clears vertices 0 and 1 (the left edge), 1 clears 1 and 2 (the top
                // edge), 2 clears 2 and 3 (the right edge), and 3 clears 3 and 0 (the bottom
                // edge). Any other value matches no case and leaves the quad unfaded.
                case 0: m_colors[index].a = m_colors[index+1].a = 0; break;
                case 1: m_colors[index+1].a = m_colors[index+2].a = 0; break;
                case 2: m_colors[index+2].a = m_colors[index+3].a = 0; break;
                case 3: m_colors[index+3].a = m_colors[index].a = 0; break;
            }

            // uv0
            m_uvs[index + 0].x = m_cur_atlas.m_left_top[tex_index].x;
            m_uvs[index + 1].x = m_cur_atlas.m_left_top[tex_index].x;
            m_uvs[index + 2].x = m_cur_atlas.m_right_bottom[tex_index].x;
            m_uvs[index + 3].x = m_cur_atlas.m_right_bottom[tex_index].x;
            m_uvs[index + 2].y = m_cur_atlas.m_left_top[tex_index].y;
            m_uvs[index + 3].y = m_cur_atlas.m_right_bottom[tex_index].y;
            m_uvs[index + 0].y = m_cur_atlas.m_right_bottom[tex_index].y;
            m_uvs[index + 1].y = m_cur_atlas.m_left_top[tex_index].y;

            m_quad_index++;
        }

        /// <summary>
        /// Writes an axis-aligned quad like DrawQuad, and when flip is true mirrors the sprite top
        /// to bottom by exchanging the v values between the upper and lower vertices.
        /// </summary>
        public void DrawQuadFlip(Vector2 position, Vector2 scale, Color c, int tex_index, bool flip)
        {
            // another flip quad method, the uv coordinates are mirrored vertically when flip is set
            if (m_quad_index >= m_num_total_quads)
                return;

            int index = m_quad_index * 4;

            m_vertices[index + 0].x = position.x - scale.x;
            m_vertices[index + 1].x = position.x - scale.x;
            m_vertices[index + 2].x = position.x + scale.x;
            m_vertices[index + 3].x = position.x + scale.x;
            m_vertices[index + 0].y = -position.y - scale.y;
            m_vertices[index + 1].y = -position.y + scale.y;
            m_vertices[index + 2].y = -position.y + scale.y;
            m_vertices[index + 3].y = -position.y - scale.y;
            m_vertices[index + 0].z = m_vertices[index + 1].z = m_vertices[index + 2].z = m_vertices[index + 3].z = m_z_offset;

            m_colors[index + 0] = m_colors[index + 1] = m_colors[index + 2] = m_colors[index + 3] = c;

            if (!flip)
            {
                // uv0
                m_uvs[index + 0].x = m_cur_atlas.m_left_top[tex_index].x;
                m_uvs[index + 1].x = m_cur_atlas.m_left_top[tex_index].x;
                m_uvs[index + 2].x = m_cur_atlas.m_right_bottom[tex_index].x;
                m_uvs[index + 3].x = m_cur_atlas.m_right_bottom[tex_index].x;
                m_uvs[index + 2].y = m_cur_atlas.m_left_top[tex_index].y;
                m_uvs[index + 3].y = m_cur_atlas.m_right_bottom[tex_index].y;
                m_uvs[index + 0].y = m_cur_atlas.m_right_bottom[tex_index].y;
                m_uvs[index + 1].y = m_cur_atlas.m_left_top[tex_index].y;
            }
            else
            {
                // uv0
                m_uvs[index + 0].x = m_cur_atlas.m_left_top[tex_index].x;
                m_uvs[index + 1].x = m_cur_atlas.m_left_top[tex_index].x;
                m_uvs[index + 2].x = m_cur_atlas.m_right_bottom[tex_index].x;
                m_uvs[index + 3].x = m_cur_atlas.m_right_bottom[tex_index].x;
                // In this branch the lower vertices 0 and 3 take m_left_top.y and the upper
                // vertices take m_right_bottom.y, the reverse of the normal branch. The u values
                // are unchanged, so the image is mirrored vertically only.
                m_uvs[index + 0].y = m_cur_atlas.m_left_top[tex_index].y;
                m_uvs[index + 1].y = m_cur_atlas.m_right_bottom[tex_index].y;
                m_uvs[index + 2].y = m_cur_atlas.m_right_bottom[tex_index].y;
                m_uvs[index + 3].y = m_cur_atlas.m_left_top[tex_index].y;
            }

            m_quad_index++;
        }

        /// <summary>
        /// Draws a quad cropped vertically around its center. partial scales both the drawn
        /// half-height and the sampled v range together, so the visible part keeps its proportions
        /// rather than stretching. flip mirrors the cropped strip vertically, as in DrawQuadFlip.
        /// </summary>
        public void DrawQuadPartialY(Vector2 position, Vector2 scale, Color c, float partial, int tex_index, bool flip)
        {
            //allows cutting the images off any where
            if (m_quad_index >= m_num_total_quads)
                return;

            // this method acts similar to the previous quad drawing methods, but allows the images to be only partially drawn
            // on the Y axis only, keeping the middle part of the image
            int index = m_quad_index * 4;

            // vertex
            m_vertices[index + 0].x = position.x - scale.x;
            m_vertices[index + 1].x = position.x - scale.x;
            m_vertices[index + 2].x = position.x + scale.x;
            m_vertices[index + 3].x = position.x + scale.x;
            // The half-height is scale.y * partial. For example, scale.y 8 with partial 0.5 draws
            // the quad only 8 units tall instead of 16, centered on position.
            m_vertices[index + 0].y = -position.y - scale.y * partial;
            m_vertices[index + 1].y = -position.y + scale.y * partial;
            m_vertices[index + 2].y = -position.y + scale.y * partial;
            m_vertices[index + 3].y = -position.y - scale.y * partial;
            m_vertices[index + 0].z = m_vertices[index + 1].z = m_vertices[index + 2].z = m_vertices[index + 3].z = m_z_offset;

            // color
            m_colors[index + 0] = m_colors[index + 1] = m_colors[index + 2] = m_colors[index + 3] = c;

            // The weights 0.5 - partial/2 and 0.5 + partial/2 sit symmetrically around the
            // sprite's middle. partial 1 gives 0 and 1, partial 0.5 gives 0.25 and 0.75, and
            // partial 0 gives 0.5 for both, leaving no visible height.
            float tex_y_offset = RUtility.WeightedAverage(m_cur_atlas.m_left_top[tex_index].y, m_cur_atlas.m_right_bottom[tex_index].y, 0.5f - (partial * 0.5f));
            float tex_y_offset_end = RUtility.WeightedAverage(m_cur_atlas.m_left_top[tex_index].y, m_cur_atlas.m_right_bottom[tex_index].y, 0.5f + (partial * 0.5f));

            // Without flip the upper vertices take the start offset and the lower vertices take
            // the end offset, which matches the orientation used by DrawQuad.
            if (!flip)
            {
                // uv0
                m_uvs[index + 0].x = m_cur_atlas.m_left_top[tex_index].x;
                m_uvs[index + 1].x = m_cur_atlas.m_left_top[tex_index].x;
                m_uvs[index + 2].x = m_cur_atlas.m_right_bottom[tex_index].x;
                m_uvs[index + 3].x = m_cur_atlas.m_right_bottom[tex_index].x;
                m_uvs[index + 2].y = tex_y_offset;
                m_uvs[index + 3].y = tex_y_offset_end;
                m_uvs[index + 0].y = tex_y_offset_end;
                m_uvs[index + 1].y = tex_y_offset;
            }
            else
            {
                // uv0
                m_uvs[index + 0].x = m_cur_atlas.m_left_top[tex_index].x;
                m_uvs[index + 1].x = m_cur_atlas.m_left_top[tex_index].x;
                m_uvs[index + 2].x = m_cur_atlas.m_right_bottom[tex_index].x;
                m_uvs[index + 3].x = m_cur_atlas.m_right_bottom[tex_index].x;
                // With flip the two offsets trade places between the upper and lower vertices,
                // mirroring the cropped strip top to bottom.
                m_uvs[index + 0].y = tex_y_offset;
                m_uvs[index + 1].y = tex_y_offset_end;
                m_uvs[index + 2].y = tex_y_offset_end;
                m_uvs[index + 3].y = tex_y_offset;
            }

            m_quad_index++;
        }

        /// <summary>
        /// Draws a quad of half-extents w and h, but keeps only the horizontal slice between the
        /// fractions left and right of its full width. The geometry and the u range are cut by the
        /// same fractions, so the visible part is not stretched. The alpha override a applies as in
        /// the other UI methods.
        /// </summary>
        public void DrawQuadPartialX(Vector2 position, float w, float h, Color c, float a, float left, float right, int tex_index)
        {
            // this method draws only the part of the image between left and right on the X axis
            if (m_quad_index >= m_num_total_quads)
                return;

            int index = m_quad_index * 4;

            // vertex
            m_vertices[index + 0].x = position.x - w * (1.0f - left * 2f);
            m_vertices[index + 1].x = position.x - w * (1.0f - left * 2f);
            // Both edges are measured from the quad's left side across the full width 2w. The left
            // edge is position.x - w * (1 - 2 * left) and the right edge is position.x + w * (2 *
            // right - 1). For example, with w 10, left 0.25 and right 1, x runs from position.x -
            // 5 to position.x + 10.
            m_vertices[index + 2].x = position.x + w * (2.0f * right - 1f);
            m_vertices[index + 3].x = position.x + w * (2.0f * right - 1f);
            m_vertices[index + 0].y = -position.y - h;
            m_vertices[index + 1].y = -position.y + h;
            m_vertices[index + 2].y = -position.y + h;
            m_vertices[index + 3].y = -position.y - h;
            m_vertices[index + 0].z = m_vertices[index + 1].z = m_vertices[index + 2].z = m_vertices[index + 3].z = m_z_offset;

            // The alpha override is applied just before the colors are written, so it sets the
            // alpha stored on all four vertices.
            c.a = a;

            // color
            m_colors[index + 0] = m_colors[index + 1] = m_colors[index + 2] = m_colors[index + 3] = c;
            // The u range uses the same left and right fractions as the vertex positions, so the
            // drawn slice matches the sampled slice. For example, left 0 with right 0.5 pairs the
            // left half of the quad with the left half of the sprite.
            float u_left = RUtility.WeightedAverage(m_cur_atlas.m_left_top[tex_index].x, m_cur_atlas.m_right_bottom[tex_index].x, left);
            float u_right = RUtility.WeightedAverage(m_cur_atlas.m_left_top[tex_index].x, m_cur_atlas.m_right_bottom[tex_index].x, right);

            // uv0
            m_uvs[index + 0].x = u_left;
            m_uvs[index + 1].x = u_left;
            m_uvs[index + 2].x = u_right;
            m_uvs[index + 3].x = u_right;
            // Only u is cropped. The full v range of the sprite is kept, with the same upright
            // orientation as DrawQuad.
            m_uvs[index + 2].y = m_cur_atlas.m_left_top[tex_index].y;
            m_uvs[index + 3].y = m_cur_atlas.m_right_bottom[tex_index].y;
            m_uvs[index + 0].y = m_cur_atlas.m_right_bottom[tex_index].y;
            m_uvs[index + 1].y = m_cur_atlas.m_left_top[tex_index].y;

            //increase the counter for the index since there is one more quad in existence.
            m_quad_index++;
        }

    }	// end of ui manager class
}
