/*
 * Appends textured, coloured quads for UI shapes to the shared mesh buffers m_vertices, m_colors
 * and m_uvs: a nine-slice frame, open and closed rings, dashed and faded arcs, a rotated quad and
 * a thick line. Every quad takes the four array slots starting at m_quad_index * 4. Each method
 * checks free room against m_num_total_quads before writing, then advances m_quad_index by one per
 * quad, so calls append in the order they are made. Screen positions have y pointing down and are
 * stored with y negated, and every vertex gets its z from m_z_offset. Texture coordinates come
 * from the m_cur_atlas rectangle at tex_index, so the atlas must be set before drawing.
 */
using UnityEngine;


namespace Overload
{
    public partial class UIManager
    {
        /// <summary>
        /// Builds a nine-slice frame of nine quads around a middle box of middle_w by middle_h,
        /// with border columns w wide and border rows h tall, all in colour c. Corner quads each
        /// sample one quadrant of the atlas rectangle. Edge quads stretch a single centre line of
        /// the texture, and the centre quad samples one texture point, so corner art keeps its
        /// proportions however large the middle box is.
        /// </summary>
        public void DrawFrameFullCenter(Vector2 position, float w, float h, float middle_w, float middle_h, Color c, int tex_index)
        {
            // Shifts position from the centre of the middle box to its top-left corner in screen
            // space, and every quad below is placed relative to this corner. Example: position
            // (100, 50) with a 40 by 20 middle becomes (80, 40).
            position.x -= middle_w * 0.5f;
            position.y -= middle_h * 0.5f;

            // Nine quads are written, at m_quad_index through m_quad_index + 8, so the frame is
            // drawn only when all nine fit. Otherwise nothing is written and m_quad_index is
            // unchanged.
            if (m_quad_index < (m_num_total_quads - 8))
            {
                // Each quad owns four consecutive entries in the vertex, colour and UV arrays.
                int start_index = m_quad_index * 4;

                // Top-left corner quad. Vertex 0 is bottom-left, 1 top-left, 2 top-right and 3
                // bottom-right, and the other frame quads keep the same corner order.
                m_vertices[start_index].x = position.x - w;
                m_vertices[start_index + 1].x = position.x - w;
                m_vertices[start_index + 2].x = position.x;
                m_vertices[start_index + 3].x = position.x;

                // Screen y is negated, so the top row extends upward from -position.y by h in
                // vertex space.
                m_vertices[start_index].y = -position.y;
                m_vertices[start_index + 1].y = -position.y + h;
                m_vertices[start_index + 2].y = -position.y + h;
                m_vertices[start_index + 3].y = -position.y;

                // All four corners share m_z_offset, the depth given to every quad in this file.
                m_vertices[start_index].z = m_vertices[start_index + 1].z = m_vertices[start_index + 2].z = m_vertices[start_index + 3].z = m_z_offset;

                m_colors[start_index] = m_colors[start_index + 1] = m_colors[start_index + 2] = m_colors[start_index + 3] = c;


                // The left column takes the left half of the u range: left_top.x up to the
                // midpoint of left_top.x and right_bottom.x.
                m_uvs[start_index].x = m_uvs[start_index + 1].x = m_cur_atlas.m_left_top[tex_index].x;
                m_uvs[start_index + 3].x = m_uvs[start_index + 2].x = (m_cur_atlas.m_left_top[tex_index].x + m_cur_atlas.m_right_bottom[tex_index].x) * 0.5f;

                // Bottom vertices 0 and 3 take the v midpoint and top vertices 1 and 2 take
                // left_top.y, so this row samples the half of the v range between left_top.y and
                // the midpoint.
                m_uvs[start_index].y = m_uvs[start_index + 3].y = (m_cur_atlas.m_left_top[tex_index].y + m_cur_atlas.m_right_bottom[tex_index].y) * 0.5f;
                m_uvs[start_index + 1].y = m_uvs[start_index + 2].y = m_cur_atlas.m_left_top[tex_index].y;

                // Advancing here moves start_index to the next block of four before the next quad
                // is written.
                m_quad_index++;

                start_index = m_quad_index * 4;

                // Top edge quad across the middle width. All four u values collapse to the centre
                // column, so the width stretches one texture column while v still covers the top
                // half.
                m_vertices[start_index].x = position.x;
                m_vertices[start_index + 1].x = position.x;
                m_vertices[start_index + 2].x = position.x + middle_w;
                m_vertices[start_index + 3].x = position.x + middle_w;

                m_vertices[start_index].y = -position.y;
                m_vertices[start_index + 1].y = -position.y + h;
                m_vertices[start_index + 2].y = -position.y + h;
                m_vertices[start_index + 3].y = -position.y;

                m_vertices[start_index].z = m_vertices[start_index + 1].z = m_vertices[start_index + 2].z = m_vertices[start_index + 3].z = m_z_offset;

                m_colors[start_index] = m_colors[start_index + 1] = m_colors[start_index + 2] = m_colors[start_index + 3] = c;

                m_uvs[start_index + 3].x = m_uvs[start_index + 2].x = m_uvs[start_index + 1].x = m_uvs[start_index].x = (m_cur_atlas.m_left_top[tex_index].x + m_cur_atlas.m_right_bottom[tex_index].x) * 0.5f;
                m_uvs[start_index].y = m_uvs[start_index + 3].y = (m_cur_atlas.m_left_top[tex_index].y + m_cur_atlas.m_right_bottom[tex_index].y) * 0.5f;
                m_uvs[start_index + 1].y = m_uvs[start_index + 2].y = m_cur_atlas.m_left_top[tex_index].y;

                m_quad_index++;

                start_index = m_quad_index * 4;

                // Top-right corner, where u runs from the midpoint to right_bottom.x to mirror the
                // left corner.
                m_vertices[start_index].x = position.x + middle_w;
                m_vertices[start_index + 1].x = position.x + middle_w;
                m_vertices[start_index + 2].x = position.x + middle_w + w;
                m_vertices[start_index + 3].x = position.x + middle_w + w;

                m_vertices[start_index].y = -position.y;
                m_vertices[start_index + 1].y = -position.y + h;
                m_vertices[start_index + 2].y = -position.y + h;
                m_vertices[start_index + 3].y = -position.y;

                m_vertices[start_index].z = m_vertices[start_index + 1].z = m_vertices[start_index + 2].z = m_vertices[start_index + 3].z = m_z_offset;

                m_colors[start_index] = m_colors[start_index + 1] = m_colors[start_index + 2] = m_colors[start_index + 3] = c;

                m_uvs[start_index + 2].x = m_uvs[start_index + 3].x = m_cur_atlas.m_right_bottom[tex_index].x;
                m_uvs[start_index].x = m_uvs[start_index + 1].x = (m_cur_atlas.m_left_top[tex_index].x + m_cur_atlas.m_right_bottom[tex_index].x) * 0.5f;
                m_uvs[start_index].y = m_uvs[start_index + 3].y = (m_cur_atlas.m_left_top[tex_index].y + m_cur_atlas.m_right_bottom[tex_index].y) * 0.5f;
                m_uvs[start_index + 1].y = m_uvs[start_index + 2].y = m_cur_atlas.m_left_top[tex_index].y;

                m_quad_index++;

                start_index = m_quad_index * 4;

                // Middle row, spanning the middle_h height below the shifted corner. For this left
                // edge u covers the left half while every v is the midpoint, so the height
                // stretches a single texture row.
                m_vertices[start_index].x = position.x - w;
                m_vertices[start_index + 1].x = position.x - w;
                m_vertices[start_index + 2].x = position.x;
                m_vertices[start_index + 3].x = position.x;

                m_vertices[start_index].y = -position.y - middle_h;
                m_vertices[start_index + 1].y = -position.y;
                m_vertices[start_index + 2].y = -position.y;
                m_vertices[start_index + 3].y = -position.y - middle_h;

                m_vertices[start_index].z = m_vertices[start_index + 1].z = m_vertices[start_index + 2].z = m_vertices[start_index + 3].z = m_z_offset;

                m_colors[start_index] = m_colors[start_index + 1] = m_colors[start_index + 2] = m_colors[start_index + 3] = c;

                m_uvs[start_index].x = m_uvs[start_index + 1].x = m_cur_atlas.m_left_top[tex_index].x;
                m_uvs[start_index + 3].x = m_uvs[start_index + 2].x = (m_cur_atlas.m_left_top[tex_index].x + m_cur_atlas.m_right_bottom[tex_index].x) * 0.5f;

                m_uvs[start_index].y = m_uvs[start_index + 3].y = m_uvs[start_index + 1].y = m_uvs[start_index + 2].y = (m_cur_atlas.m_left_top[tex_index].y + m_cur_atlas.m_right_bottom[tex_index].y) * 0.5f;


                m_quad_index++;

                start_index = m_quad_index * 4;

                // Centre quad. Both u and v are midpoints, so the whole middle box samples one
                // texture point.
                m_vertices[start_index].x = position.x;
                m_vertices[start_index + 1].x = position.x;
                m_vertices[start_index + 2].x = position.x + middle_w;
                m_vertices[start_index + 3].x = position.x + middle_w;

                m_vertices[start_index].y = -position.y - middle_h;
                m_vertices[start_index + 1].y = -position.y;
                m_vertices[start_index + 2].y = -position.y;
                m_vertices[start_index + 3].y = -position.y - middle_h;

                m_vertices[start_index].z = m_vertices[start_index + 1].z = m_vertices[start_index + 2].z = m_vertices[start_index + 3].z = m_z_offset;

                m_colors[start_index] = m_colors[start_index + 1] = m_colors[start_index + 2] = m_colors[start_index + 3] = c;

                m_uvs[start_index + 3].x = m_uvs[start_index + 2].x = m_uvs[start_index + 1].x = m_uvs[start_index].x = (m_cur_atlas.m_left_top[tex_index].x + m_cur_atlas.m_right_bottom[tex_index].x) * 0.5f;

                m_uvs[start_index].y = m_uvs[start_index + 3].y = m_uvs[start_index + 1].y = m_uvs[start_index + 2].y = (m_cur_atlas.m_left_top[tex_index].y + m_cur_atlas.m_right_bottom[tex_index].y) * 0.5f;

                m_quad_index++;

                start_index = m_quad_index * 4;

                // Right edge, with u from the midpoint to right_bottom.x and v fixed at the
                // midpoint.
                m_vertices[start_index].x = position.x + middle_w;
                m_vertices[start_index + 1].x = position.x + middle_w;
                m_vertices[start_index + 2].x = position.x + middle_w + w;
                m_vertices[start_index + 3].x = position.x + middle_w + w;

                m_vertices[start_index].y = -position.y - middle_h;
                m_vertices[start_index + 1].y = -position.y;
                m_vertices[start_index + 2].y = -position.y;
                m_vertices[start_index + 3].y = -position.y - middle_h;

                m_vertices[start_index].z = m_vertices[start_index + 1].z = m_vertices[start_index + 2].z = m_vertices[start_index + 3].z = m_z_offset;

                m_colors[start_index] = m_colors[start_index + 1] = m_colors[start_index + 2] = m_colors[start_index + 3] = c;

                m_uvs[start_index + 2].x = m_uvs[start_index + 3].x = m_cur_atlas.m_right_bottom[tex_index].x;
                m_uvs[start_index].x = m_uvs[start_index + 1].x = (m_cur_atlas.m_left_top[tex_index].x + m_cur_atlas.m_right_bottom[tex_index].x) * 0.5f;
                m_uvs[start_index].y = m_uvs[start_index + 3].y = m_uvs[start_index + 1].y = m_uvs[start_index + 2].y = (m_cur_atlas.m_left_top[tex_index].y + m_cur_atlas.m_right_bottom[tex_index].y) * 0.5f;

                m_quad_index++;

                start_index = m_quad_index * 4;

                // Bottom row, from -position.y - middle_h down by h. In this corner the top
                // vertices 1 and 2 take the v midpoint and the bottom vertices 0 and 3 take
                // right_bottom.y, covering the other half of the v range.
                m_vertices[start_index].x = position.x - w;
                m_vertices[start_index + 1].x = position.x - w;
                m_vertices[start_index + 2].x = position.x;
                m_vertices[start_index + 3].x = position.x;

                m_vertices[start_index].y = -position.y - middle_h - h;
                m_vertices[start_index + 1].y = -position.y - middle_h;
                m_vertices[start_index + 2].y = -position.y - middle_h;
                m_vertices[start_index + 3].y = -position.y - middle_h - h;

                m_vertices[start_index].z = m_vertices[start_index + 1].z = m_vertices[start_index + 2].z = m_vertices[start_index + 3].z = m_z_offset;

                m_colors[start_index] = m_colors[start_index + 1] = m_colors[start_index + 2] = m_colors[start_index + 3] = c;

                m_uvs[start_index].x = m_uvs[start_index + 1].x = m_cur_atlas.m_left_top[tex_index].x;
                m_uvs[start_index + 3].x = m_uvs[start_index + 2].x = (m_cur_atlas.m_left_top[tex_index].x + m_cur_atlas.m_right_bottom[tex_index].x) * 0.5f;
                m_uvs[start_index + 1].y = m_uvs[start_index + 2].y = (m_cur_atlas.m_left_top[tex_index].y + m_cur_atlas.m_right_bottom[tex_index].y) * 0.5f;
                m_uvs[start_index].y = m_uvs[start_index + 3].y = m_cur_atlas.m_right_bottom[tex_index].y;

                m_quad_index++;

                start_index = m_quad_index * 4;

                // Bottom edge, with u collapsed to the centre column and v over the lower half.
                m_vertices[start_index].x = position.x;
                m_vertices[start_index + 1].x = position.x;
                m_vertices[start_index + 2].x = position.x + middle_w;
                m_vertices[start_index + 3].x = position.x + middle_w;

                m_vertices[start_index].y = -position.y - middle_h - h;
                m_vertices[start_index + 1].y = -position.y - middle_h;
                m_vertices[start_index + 2].y = -position.y - middle_h;
                m_vertices[start_index + 3].y = -position.y - middle_h - h;

                m_vertices[start_index].z = m_vertices[start_index + 1].z = m_vertices[start_index + 2].z = m_vertices[start_index + 3].z = m_z_offset;

                m_colors[start_index] = m_colors[start_index + 1] = m_colors[start_index + 2] = m_colors[start_index + 3] = c;

                m_uvs[start_index + 3].x = m_uvs[start_index + 2].x = m_uvs[start_index + 1].x = m_uvs[start_index].x = (m_cur_atlas.m_left_top[tex_index].x + m_cur_atlas.m_right_bottom[tex_index].x) * 0.5f;
                m_uvs[start_index + 1].y = m_uvs[start_index + 2].y = (m_cur_atlas.m_left_top[tex_index].y + m_cur_atlas.m_right_bottom[tex_index].y) * 0.5f;
                m_uvs[start_index].y = m_uvs[start_index + 3].y = m_cur_atlas.m_right_bottom[tex_index].y;

                m_quad_index++;

                start_index = m_quad_index * 4;

                // Bottom-right corner. After it m_quad_index has advanced by nine in total.
                m_vertices[start_index].x = position.x + middle_w;
                m_vertices[start_index + 1].x = position.x + middle_w;
                m_vertices[start_index + 2].x = position.x + middle_w + w;
                m_vertices[start_index + 3].x = position.x + middle_w + w;

                m_vertices[start_index].y = -position.y - middle_h - h;
                m_vertices[start_index + 1].y = -position.y - middle_h;
                m_vertices[start_index + 2].y = -position.y - middle_h;
                m_vertices[start_index + 3].y = -position.y - middle_h - h;

                m_vertices[start_index].z = m_vertices[start_index + 1].z = m_vertices[start_index + 2].z = m_vertices[start_index + 3].z = m_z_offset;

                m_colors[start_index] = m_colors[start_index + 1] = m_colors[start_index + 2] = m_colors[start_index + 3] = c;

                m_uvs[start_index + 2].x = m_uvs[start_index + 3].x = m_cur_atlas.m_right_bottom[tex_index].x;
                m_uvs[start_index].x = m_uvs[start_index + 1].x = (m_cur_atlas.m_left_top[tex_index].x + m_cur_atlas.m_right_bottom[tex_index].x) * 0.5f;
                m_uvs[start_index + 1].y = m_uvs[start_index + 2].y = (m_cur_atlas.m_left_top[tex_index].y + m_cur_atlas.m_right_bottom[tex_index].y) * 0.5f;
                m_uvs[start_index].y = m_uvs[start_index + 3].y = m_cur_atlas.m_right_bottom[tex_index].y;

                m_quad_index++;

            }
        }

        /// <summary>
        /// Draws a band from angle a1 to a2 as one quad per ARC_SEGMENT radians, with the last step
        /// shortened so the band ends exactly at a2. The band runs from radius - thickness to
        /// radius + thickness, so its width is twice thickness: for radius 10 and thickness 2 it
        /// covers 8 to 12.
        /// </summary>
        public void DrawArc(Vector2 position, float radius, float a1, float a2, float thickness, Color c, int tex_index)
        {
            // set marks the step that reached a2, and that step ends the loop.
            bool set = false;
            int index = 0;

            float a;
            float b;

            float prev_x, mx, my, prev_y;

            float oldx, oldy;
            float newx, newy;

            // Inner and outer rim radii, shared by every quad of the arc.
            float in_thickness = radius - thickness;
            float out_thickness = radius + thickness;

            b = a1;

            // Angles use sin for x and cos for y, so angle 0 points along +y in vertex space,
            // which is up on screen, and growing angles turn toward +x.
            oldx = Mathf.Sin(b);
            oldy = Mathf.Cos(b);

            // The centre is converted once into vertex space, with y negated like every other
            // position.
            mx = position.x;
            my = -position.y;

            // Returns without drawing when 20 or fewer quad slots remain. The loop below writes
            // one quad per ARC_SEGMENT step of the arc.
            if (m_quad_index >= m_num_total_quads - 20)
                return;


            // The do-while always writes at least one quad. When a1 + ARC_SEGMENT already reaches
            // a2, a single quad runs straight from a1 to a2, so a1 equal to a2 gives a zero-width
            // quad.
            do
            {
                a = b;
                b = a + ARC_SEGMENT;
                if (b >= a2)
                {
                    b = a2;
                    set = true;
                }

                // The previous end direction becomes this quad's start edge, so neighbouring quads
                // share an edge with no gap.
                prev_x = oldx;
                prev_y = oldy;

                oldx = Mathf.Sin(b);
                oldy = Mathf.Cos(b);

                newx = oldx;
                newy = oldy;

                index = m_quad_index * 4;

                // Vertices 3 and 2 sit on the start edge (outer, then inner), and 1 and 0 sit on
                // the end edge (inner, then outer).
                m_vertices[index + 3].x = mx + prev_x * out_thickness;
                m_vertices[index + 3].y = my + prev_y * out_thickness;

                m_vertices[index + 2].x = mx + prev_x * in_thickness;
                m_vertices[index + 2].y = my + prev_y * in_thickness;

                m_vertices[index + 1].x = mx + newx * in_thickness;
                m_vertices[index + 1].y = my + newy * in_thickness;

                m_vertices[index].x = mx + newx * out_thickness;
                m_vertices[index].y = my + newy * out_thickness;


                m_vertices[index].z = m_vertices[index + 1].z = m_vertices[index + 2].z = m_vertices[index + 3].z = m_z_offset;

                m_colors[index] = m_colors[index + 1] = m_colors[index + 2] = m_colors[index + 3] = c;

                // u runs along the arc, with right_bottom.x on the start edge and left_top.x on
                // the end edge. v runs across the band, with right_bottom.y on the outer rim and
                // left_top.y on the inner rim, so each step repeats the full texture rectangle.
                m_uvs[index].x = m_cur_atlas.m_left_top[tex_index].x;
                m_uvs[index + 1].x = m_cur_atlas.m_left_top[tex_index].x;
                m_uvs[index + 2].x = m_cur_atlas.m_right_bottom[tex_index].x;
                m_uvs[index + 3].x = m_cur_atlas.m_right_bottom[tex_index].x;

                m_uvs[index + 2].y = m_cur_atlas.m_left_top[tex_index].y;
                m_uvs[index + 3].y = m_cur_atlas.m_right_bottom[tex_index].y;

                m_uvs[index].y = m_cur_atlas.m_right_bottom[tex_index].y;
                m_uvs[index + 1].y = m_cur_atlas.m_left_top[tex_index].y;

                m_quad_index++;
            }
            while (set == false);
        }

        /// <summary>
        /// Draws a closed ring of ARC360_SEGMENTS quads starting at angle 0, with the same band
        /// geometry as DrawArc. Every u is the rectangle's centre column and v runs from left_top.y
        /// on the outer rim to right_bottom.y on the inner rim, the reverse of DrawArc's v. The
        /// texture is therefore stretched across the band and looks the same all the way round.
        /// </summary>
        public void DrawArc360Inverted(Vector2 position, float radius, float thickness, Color c, int tex_index)
        {
            int index = 0;

            float a;

            float prev_x, mx, my, prev_y;

            float oldx, oldy;
            float newx, newy;

            float in_thickness = radius - thickness;
            float out_thickness = radius + thickness;

            a = 0.0f;
            oldx = Mathf.Sin(a);
            oldy = Mathf.Cos(a);

            mx = position.x;
            my = -position.y;

            // Draws only when more than ARC360_SEGMENTS slots are free.
            if (m_quad_index >= m_num_total_quads - ARC360_SEGMENTS)
                return;

            // The centre u is computed once before the loop and used for all four corners of every
            // quad.
            float uv_middle = (m_cur_atlas.m_left_top[tex_index].x + m_cur_atlas.m_right_bottom[tex_index].x) * 0.5f;


            for (int i = 0; i < ARC360_SEGMENTS; i++)
            {
                prev_x = oldx;
                prev_y = oldy;

                // The angle is rebuilt from i instead of accumulated, so rounding does not build
                // up and the last step lands on 2*pi, meeting the first edge at angle 0. With 16
                // segments, for example, each step is pi/8.
                a = (i + 1) * (Mathf.PI * (2.0f / ARC360_SEGMENTS));
                oldx = Mathf.Sin(a);
                oldy = Mathf.Cos(a);

                newx = oldx;
                newy = oldy;

                index = m_quad_index * 4;

                m_vertices[index + 3].x = mx + prev_x * out_thickness;
                m_vertices[index + 3].y = my + prev_y * out_thickness;

                m_vertices[index + 2].x = mx + prev_x * in_thickness;
                m_vertices[index + 2].y = my + prev_y * in_thickness;

                m_vertices[index + 1].x = mx + newx * in_thickness;
                m_vertices[index + 1].y = my + newy * in_thickness;

                m_vertices[index].x = mx + newx * out_thickness;
                m_vertices[index].y = my + newy * out_thickness;

                m_vertices[index].z = m_vertices[index + 1].z = m_vertices[index + 2].z = m_vertices[index + 3].z = m_z_offset;
                m_colors[index] = m_colors[index + 1] = m_colors[index + 2] = m_colors[index + 3] = c;

                m_uvs[index].x = uv_middle; 
                m_uvs[index + 1].x = uv_middle;
                m_uvs[index + 2].x = uv_middle;
                m_uvs[index + 3].x = uv_middle;
                m_uvs[index].y = m_cur_atlas.m_left_top[tex_index].y;
                m_uvs[index + 1].y = m_cur_atlas.m_right_bottom[tex_index].y;
                m_uvs[index + 2].y = m_cur_atlas.m_right_bottom[tex_index].y;
                m_uvs[index + 3].y = m_cur_atlas.m_left_top[tex_index].y;

                m_quad_index++;
            }
        }

        /// <summary>
        /// Draws a dashed ring. The circle is cut into ARC360_SEGMENTS equal steps starting at
        /// rot_offset, and only even-numbered steps get a quad, so dashes and gaps alternate and
        /// each is one step long. With 4 steps and rot_offset 0, dashes cover 0 to pi/2 and pi to
        /// 3*pi/2.
        /// </summary>
        public void DrawArc360Segments(Vector2 position, float radius, float thickness, float rot_offset, Color c, int tex_index)
        {
            int index = 0;

            float a;

            float prev_x, mx, my, prev_y;

            float oldx, oldy;
            float newx, newy;

            float in_thickness = radius - thickness;
            float out_thickness = radius + thickness;

            a = rot_offset;
            oldx = Mathf.Sin(a);
            oldy = Mathf.Cos(a);

            mx = position.x;
            my = -position.y;

            // The check requires more than ARC360_SEGMENTS free slots, while the loop writes half
            // that many quads, rounded up.
            if (m_quad_index >= m_num_total_quads - ARC360_SEGMENTS)
                return;

            for (int i = 0; i < ARC360_SEGMENTS; i++)
            {
                // The edge advances on every step, drawn or not, so each gap is exactly one step
                // wide.
                prev_x = oldx;
                prev_y = oldy;

                a = (i + 1) * (Mathf.PI * (2.0f / ARC360_SEGMENTS)) + rot_offset;
                oldx = Mathf.Sin(a);
                oldy = Mathf.Cos(a);

                newx = oldx;
                newy = oldy;

                // Odd steps write nothing and leave m_quad_index unchanged.
                if (i % 2 == 0)
                {
                    index = m_quad_index * 4;

                    m_vertices[index + 3].x = mx + prev_x * out_thickness;
                    m_vertices[index + 3].y = my + prev_y * out_thickness;

                    m_vertices[index + 2].x = mx + prev_x * in_thickness;
                    m_vertices[index + 2].y = my + prev_y * in_thickness;

                    m_vertices[index + 1].x = mx + newx * in_thickness;
                    m_vertices[index + 1].y = my + newy * in_thickness;

                    m_vertices[index].x = mx + newx * out_thickness;
                    m_vertices[index].y = my + newy * out_thickness;

                    m_vertices[index].z = m_vertices[index + 1].z = m_vertices[index + 2].z = m_vertices[index + 3].z = m_z_offset;
                    m_colors[index] = m_colors[index + 1] = m_colors[index + 2] = m_colors[index + 3] = c;

                    // Unlike the centre-column rings, u spans the texture along each dash, with
                    // left_top.x on the end edge and right_bottom.x on the start edge. v runs from
                    // left_top.y on the outer rim to right_bottom.y on the inner rim.
                    m_uvs[index].x = m_cur_atlas.m_left_top[tex_index].x;
                    m_uvs[index + 1].x = m_cur_atlas.m_left_top[tex_index].x;
                    m_uvs[index + 2].x = m_cur_atlas.m_right_bottom[tex_index].x;
                    m_uvs[index + 3].x = m_cur_atlas.m_right_bottom[tex_index].x;
                    m_uvs[index].y = m_cur_atlas.m_left_top[tex_index].y;
                    m_uvs[index + 1].y = m_cur_atlas.m_right_bottom[tex_index].y;
                    m_uvs[index + 2].y = m_cur_atlas.m_right_bottom[tex_index].y;
                    m_uvs[index + 3].y = m_cur_atlas.m_left_top[tex_index].y;

                    m_quad_index++;
                }
            }
        }

        /// <summary>
        /// Same as DrawArc360Inverted, except it uses ARC360_SEGMENTS2 steps of RADIANS_ARC3602
        /// radians each.
        /// </summary>
        public void DrawArc360Inverted2(Vector2 position, float radius, float thickness, Color c, int tex_index)
        {
            // Angle 0 points up on screen and the band spans radius - thickness to radius +
            // thickness, as in the other rings.
            int index = 0;

            float a;

            float prev_x, mx, my, prev_y;

            float oldx, oldy;
            float newx, newy;

            float in_thickness = radius - thickness;
            float out_thickness = radius + thickness;

            a = 0.0f;
            oldx = Mathf.Sin(a);
            oldy = Mathf.Cos(a);

            mx = position.x;
            my = -position.y;

            // Draws only when more than ARC360_SEGMENTS2 slots are free.
            if (m_quad_index >= m_num_total_quads - ARC360_SEGMENTS2)
                return;

            // The centre u column is fixed, as in DrawArc360Inverted.
            float uv_middle = (m_cur_atlas.m_left_top[tex_index].x + m_cur_atlas.m_right_bottom[tex_index].x) * 0.5f;
            for (int i = 0; i < ARC360_SEGMENTS2; i++)
            {
                prev_x = oldx;
                prev_y = oldy;

                // The ring closes only when ARC360_SEGMENTS2 * RADIANS_ARC3602 equals 2*pi,
                // because the angle is not derived from the segment count here.
                a = (i + 1) * RADIANS_ARC3602;
                oldx = Mathf.Sin(a);
                oldy = Mathf.Cos(a);

                newx = oldx;
                newy = oldy;

                index = m_quad_index * 4;

                m_vertices[index + 3].x = mx + prev_x * out_thickness;
                m_vertices[index + 3].y = my + prev_y * out_thickness;

                m_vertices[index + 2].x = mx + prev_x * in_thickness;
                m_vertices[index + 2].y = my + prev_y * in_thickness;

                m_vertices[index + 1].x = mx + newx * in_thickness;
                m_vertices[index + 1].y = my + newy * in_thickness;

                m_vertices[index].x = mx + newx * out_thickness;
                m_vertices[index].y = my + newy * out_thickness;

                m_vertices[index].z = m_vertices[index + 1].z = m_vertices[index + 2].z = m_vertices[index + 3].z = m_z_offset;
                m_colors[index] = m_colors[index + 1] = m_colors[index + 2] = m_colors[index + 3] = c;

                m_uvs[index].x = uv_middle;
                m_uvs[index + 1].x = uv_middle;
                m_uvs[index + 2].x = uv_middle;
                m_uvs[index + 3].x = uv_middle;
                m_uvs[index].y = m_cur_atlas.m_left_top[tex_index].y;
                m_uvs[index + 1].y = m_cur_atlas.m_right_bottom[tex_index].y;
                m_uvs[index + 2].y = m_cur_atlas.m_right_bottom[tex_index].y;
                m_uvs[index + 3].y = m_cur_atlas.m_left_top[tex_index].y;

                m_quad_index++;
            }
        }

 
        /// <summary>
        /// Draws a quarter ring starting at a1. It has 8 steps of 2*pi/32, which is pi/16 each,
        /// giving pi/2 in total.
        /// </summary>
        public void DrawArc90(Vector2 position, float radius, float a1, float thickness, Color c, int tex_index)
        {
            int index = 0;

            float a;

            float prev_x, mx, my, prev_y;

            float oldx, oldy;
            float newx, newy;

            float in_thickness = radius - thickness;
            float out_thickness = radius + thickness;

            // Starts at a1 instead of 0, so the quarter ring can face any direction.
            a = a1;
            oldx = Mathf.Sin(a);
            oldy = Mathf.Cos(a);

            mx = position.x;
            my = -position.y;

            // Returns unless more than ARC90_SEGMENTS slots are free.
            if (m_quad_index >= m_num_total_quads - ARC90_SEGMENTS)
                return;

            for (int i = 0; i < ARC90_SEGMENTS; i++)
            {
                prev_x = oldx;
                prev_y = oldy;

                // The step size comes from ARC360_SEGMENTS, so the covered angle is ARC90_SEGMENTS
                // / ARC360_SEGMENTS of a full turn, and changing either constant changes the span.
                // Rebuilding the angle from a1 keeps rounding from accumulating.
                a = a1 + (i + 1) * (Mathf.PI * (2.0f / ARC360_SEGMENTS));
                oldx = Mathf.Sin(a);
                oldy = Mathf.Cos(a);

                newx = oldx;
                newy = oldy;

                index = m_quad_index * 4;

                m_vertices[index + 3].x = mx + prev_x * out_thickness;
                m_vertices[index + 3].y = my + prev_y * out_thickness;

                m_vertices[index + 2].x = mx + prev_x * in_thickness;
                m_vertices[index + 2].y = my + prev_y * in_thickness;

                m_vertices[index + 1].x = mx + newx * in_thickness;
                m_vertices[index + 1].y = my + newy * in_thickness;

                m_vertices[index].x = mx + newx * out_thickness;
                m_vertices[index].y = my + newy * out_thickness;

                m_vertices[index].z = m_vertices[index + 1].z = m_vertices[index + 2].z = m_vertices[index + 3].z = m_z_offset;

                m_colors[index] = m_colors[index + 1] = m_colors[index + 2] = m_colors[index + 3] = c;

                // The UV layout matches DrawArc, so each step repeats the whole texture rectangle.
                m_uvs[index].x = m_cur_atlas.m_left_top[tex_index].x;
                m_uvs[index + 1].x = m_cur_atlas.m_left_top[tex_index].x;
                m_uvs[index + 2].x = m_cur_atlas.m_right_bottom[tex_index].x;
                m_uvs[index + 3].x = m_cur_atlas.m_right_bottom[tex_index].x;

                m_uvs[index + 2].y = m_cur_atlas.m_left_top[tex_index].y;
                m_uvs[index + 3].y = m_cur_atlas.m_right_bottom[tex_index].y;

                m_uvs[index].y = m_cur_atlas.m_right_bottom[tex_index].y;
                m_uvs[index + 1].y = m_cur_atlas.m_left_top[tex_index].y;

                m_quad_index++;
            }
        }

        /// <summary>
        /// Draws an arc centred on angle rotation, reaching segments steps of 2*pi/ARC360_SEGMENTS
        /// on each side, so it writes 2 * segments quads. Outer vertices take c1 and inner vertices
        /// take c2, and vertex alphas are scaled by a per-edge fade factor that pinch shapes.
        /// </summary>
        public void DrawRingArc(Vector2 position, float rotation, float radius, float thickness, float pinch, int segments, Color c1, Color c2, int tex_index)
        {
            int index = 0;

            float a;
            float b;
            // end_b is the fade factor of the current quad's end edge. b carries the previous end
            // factor into the start edge, so adjacent quads agree on the edge they share.
            float end_b = 1f;
            float segment_rad = Mathf.PI * (2.0f / ARC360_SEGMENTS);

            float prev_x, mx, my, prev_y;

            float oldx, oldy;
            float newx, newy;

            float in_thickness = radius - thickness;
            float out_thickness = radius + thickness;

            // The arc starts segments steps before rotation. Example with ARC360_SEGMENTS 32:
            // segments 4 starts pi/4 before rotation and ends pi/4 after it.
            a = rotation - (segments) * segment_rad;

            // Sets the fade factor of the first start edge: 0 when segments is under 16, and 1
            // otherwise. When pinch is 0 or negative this value never changes, so every edge keeps
            // it, and with fewer than 16 segments all vertex alphas become 0.
            if (segments < 16)
                end_b = 0f;
            else
                end_b = 1f;

            oldx = Mathf.Sin(a);
            oldy = Mathf.Cos(a);

            mx = position.x;
            my = -position.y;

            // Draws only when more than 2 * segments slots are free. Zero or negative segments
            // runs no loop iteration and writes nothing.
            if (m_quad_index >= m_num_total_quads - segments * 2)
                return;

            // i runs from -segments to segments - 1, so i + 1 walks from one step past the start
            // to the far end at +segments.
            for (int i = -segments; i < segments; i++)
            {
                b = end_b;
                prev_x = oldx;
                prev_y = oldy;

                if (pinch > 0f)
                {
                    // Linear taper that is 1 at the centre (i + 1 = 0) and falls to 0 at the far
                    // end (i + 1 = segments), with pinch setting how much of each half fades.
                    // Example with segments 8 and pinch 0.5: i + 1 = ±4 gives 1, ±6 gives 0.5 and
                    // 8 gives 0. The near end keeps the initial value chosen above.
                    end_b = Mathf.Min(1, (1 - Mathf.Abs((float)(i + 1) / (float)segments)) / pinch);
                }

                // The angle is rebuilt from i, so the end edge lands exactly segments steps past
                // rotation.
                a = rotation + (i + 1) * segment_rad;
                oldx = Mathf.Sin(a);
                oldy = Mathf.Cos(a);

                newx = oldx;
                newy = oldy;

                index = m_quad_index * 4;

                m_vertices[index + 3].x = mx + prev_x * out_thickness;
                m_vertices[index + 3].y = my + prev_y * out_thickness;

                m_vertices[index + 2].x = mx + prev_x * in_thickness;
                m_vertices[index + 2].y = my + prev_y * in_thickness;

                m_vertices[index + 1].x = mx + newx * in_thickness;
                m_vertices[index + 1].y = my + newy * in_thickness;

                m_vertices[index].x = mx + newx * out_thickness;
                m_vertices[index].y = my + newy * out_thickness;

                m_vertices[index].z = m_vertices[index + 1].z = m_vertices[index + 2].z = m_vertices[index + 3].z = m_z_offset;

                // Colour is set per vertex: c1 on the outer rim (0 and 3) and c2 on the inner rim
                // (1 and 2), so the band blends across its width.
                m_colors[index] = m_colors[index + 3] = c1;
                m_colors[index + 1] = m_colors[index + 2] = c2;
                // Array elements of the Color struct are changed in place. End-edge vertices 0 and
                // 1 take end_b and start-edge vertices 2 and 3 take b, so the fade is continuous
                // from one quad to the next.
                m_colors[index].a *= end_b;
                m_colors[index + 1].a *= end_b;

                m_colors[index + 2].a *= b;
                m_colors[index + 3].a *= b;

                // UVs follow DrawArc, so each step repeats the full texture rectangle.
                m_uvs[index].x = m_cur_atlas.m_left_top[tex_index].x;
                m_uvs[index + 1].x = m_cur_atlas.m_left_top[tex_index].x;
                m_uvs[index + 2].x = m_cur_atlas.m_right_bottom[tex_index].x;
                m_uvs[index + 3].x = m_cur_atlas.m_right_bottom[tex_index].x;

                m_uvs[index + 2].y = m_cur_atlas.m_left_top[tex_index].y;
                m_uvs[index + 3].y = m_cur_atlas.m_right_bottom[tex_index].y;

                m_uvs[index].y = m_cur_atlas.m_right_bottom[tex_index].y;
                m_uvs[index + 1].y = m_cur_atlas.m_left_top[tex_index].y;

                m_quad_index++;
            }
        }

        /// <summary>
        /// Draws a closed ring with a caller-chosen segments count, each step 2*pi / segments,
        /// starting at rotation. Colours blend from c1 outside to c2 inside. The texture's centre
        /// column is stretched around the ring, with v running from right_bottom.y outside to
        /// left_top.y inside.
        /// </summary>
        public void DrawRingVariable(Vector2 position, float rotation, float radius, float thickness, int segments, Color c1, Color c2, int tex_index)
        {
            int index = 0;

            float a;
            
            // Zero segments makes this float division infinite, but the loop then does not run.
            float segment_rad = (Mathf.PI * 2f) / segments;

            float prev_x, mx, my, prev_y;

            float oldx, oldy;
            float newx, newy;

            float in_thickness = radius - thickness;
            float out_thickness = radius + thickness;

            // The centre u column is computed once and shared by all corners.
            float uv_middle = (m_cur_atlas.m_left_top[tex_index].x + m_cur_atlas.m_right_bottom[tex_index].x) * 0.5f;

            a = rotation;
            oldx = Mathf.Sin(a);
            oldy = Mathf.Cos(a);

            mx = position.x;
            my = -position.y;

            // Draws only when more than 2 * segments slots are free, twice the number of quads the
            // loop writes.
            if (m_quad_index >= m_num_total_quads - segments * 2)
                return;

            for (int i = 0; i < segments; i++)
            {
                prev_x = oldx;
                prev_y = oldy;

                // Rebuilt from i so the final edge lands on rotation + 2*pi and the ring closes.
                // Example: segments 6 gives steps of pi/3.
                a = rotation + (i + 1) * segment_rad;
                oldx = Mathf.Sin(a);
                oldy = Mathf.Cos(a);

                newx = oldx;
                newy = oldy;

                index = m_quad_index * 4;

                m_vertices[index + 3].x = mx + prev_x * out_thickness;
                m_vertices[index + 3].y = my + prev_y * out_thickness;

                m_vertices[index + 2].x = mx + prev_x * in_thickness;
                m_vertices[index + 2].y = my + prev_y * in_thickness;

                m_vertices[index + 1].x = mx + newx * in_thickness;
                m_vertices[index + 1].y = my + newy * in_thickness;

                m_vertices[index].x = mx + newx * out_thickness;
                m_vertices[index].y = my + newy * out_thickness;

                m_vertices[index].z = m_vertices[index + 1].z = m_vertices[index + 2].z = m_vertices[index + 3].z = m_z_offset;

                m_colors[index] = m_colors[index + 3] = c1;
                m_colors[index + 1] = m_colors[index + 2] = c2;

                m_uvs[index].x = uv_middle;
                m_uvs[index + 1].x = uv_middle;
                m_uvs[index + 2].x = uv_middle;
                m_uvs[index + 3].x = uv_middle;

                m_uvs[index + 2].y = m_cur_atlas.m_left_top[tex_index].y;
                m_uvs[index + 3].y = m_cur_atlas.m_right_bottom[tex_index].y;

                m_uvs[index].y = m_cur_atlas.m_right_bottom[tex_index].y;
                m_uvs[index + 1].y = m_cur_atlas.m_left_top[tex_index].y;

                m_quad_index++;
            }
        }

        /// <summary>
        /// Draws a quad rotated about position, with position at the centre of one edge rather than
        /// the quad's centre. At rotation 0 the quad spans position.x ± scale.x and hangs down on
        /// screen from position by 2 * scale.y. Rotation turns it about that edge midpoint.
        /// </summary>
        public void DrawQuadRotatedOffset(Vector2 position, Vector2 scale, float rotation, Color c, int tex_index)
        {
            // scale is a copy, so doubling y affects only this call. The far edge then lies 2 *
            // scale.y from position, matching the 2 * scale.x width.
            scale.y *= 2;
            if (m_quad_index < m_num_total_quads)
            {
                // Sine and cosine are computed once and reused for all eight coordinates.
                float rot_sin = Mathf.Sin(rotation);
                float rot_cos = Mathf.Cos(rotation);
                int index = m_quad_index * 4;

                // Vertices 1 and 2 lie on the edge through position, at minus and plus scale.x
                // along the rotated x axis. Vertices 0 and 3 are those points moved by scale.y
                // along the rotated direction (-sin, -cos).
                m_vertices[index].x = position.x - rot_cos * scale.x - rot_sin * scale.y;
                m_vertices[index + 1].x = position.x - rot_cos * scale.x;
                m_vertices[index + 2].x = position.x + rot_cos * scale.x;
                m_vertices[index + 3].x = position.x + rot_cos * scale.x - rot_sin * scale.y;

                m_vertices[index].y = -position.y - rot_cos * scale.y + rot_sin * scale.x;
                m_vertices[index + 1].y = -position.y + rot_sin * scale.x;
                m_vertices[index + 2].y = -position.y - rot_sin * scale.x;
                m_vertices[index + 3].y = -position.y - rot_cos * scale.y - rot_sin * scale.x;

                m_vertices[index].z = m_vertices[index + 1].z = m_vertices[index + 2].z = m_vertices[index + 3].z = m_z_offset;

                m_colors[index] = m_colors[index + 1] = m_colors[index + 2] = m_colors[index + 3] = c;

                // UVs follow DrawArc, with left_top.x on vertices 0 and 1 and right_bottom.x on
                // vertices 2 and 3.
                m_uvs[index].x = m_cur_atlas.m_left_top[tex_index].x;
                m_uvs[index + 1].x = m_cur_atlas.m_left_top[tex_index].x;
                m_uvs[index + 2].x = m_cur_atlas.m_right_bottom[tex_index].x;
                m_uvs[index + 3].x = m_cur_atlas.m_right_bottom[tex_index].x;

                m_uvs[index + 2].y = m_cur_atlas.m_left_top[tex_index].y;
                m_uvs[index + 3].y = m_cur_atlas.m_right_bottom[tex_index].y;

                m_uvs[index].y = m_cur_atlas.m_right_bottom[tex_index].y;
                m_uvs[index + 1].y = m_cur_atlas.m_left_top[tex_index].y;

                m_quad_index++;
            }
        }

        /// <summary>
        /// Draws a line from position to position2 as one quad 2 * thickness wide, offsetting both
        /// ends by a perpendicular scaled by thickness.
        /// </summary>
        public void DrawQuadLine(Vector2 position, Vector2 position2, float thickness, Color c, int tex_index)
        {

            if (m_quad_index < m_num_total_quads)
            {
                // Unity's Normalize sets a too-short vector to zero, so equal endpoints give a
                // zero normal and a collapsed quad.
                Vector2 dir = (position2 - position);
                dir.Normalize();

                Vector2 normal;
                // Rotating dir by 90 degrees gives the perpendicular. Example: dir (1, 0) with
                // thickness 3 gives (0, 3).
                normal.x = -dir.y * thickness;
                normal.y = dir.x * thickness;

                int index = m_quad_index * 4;

                // Inputs are in screen space with y down. Negating y while adding normal.y where x
                // subtracts normal.x keeps vertex 1 at position - normal and vertex 0 at position
                // + normal in screen terms, and vertices 2 and 3 likewise at position2.
                m_vertices[index + 1].x = position.x - normal.x;
                m_vertices[index].x = position.x + normal.x;
                m_vertices[index + 3].x = position2.x + normal.x;
                m_vertices[index + 2].x = position2.x - normal.x;

                m_vertices[index + 1].y = -position.y + normal.y;
                m_vertices[index].y = -position.y - normal.y;
                m_vertices[index + 3].y = -position2.y - normal.y;
                m_vertices[index + 2].y = -position2.y + normal.y;

                m_vertices[index].z = m_vertices[index + 1].z = m_vertices[index + 2].z = m_vertices[index + 3].z = m_z_offset;

                m_colors[index] = m_colors[index + 1] = m_colors[index + 2] = m_colors[index + 3] = c;

                // u runs along the line, with left_top.x at position and right_bottom.x at
                // position2. v runs across it, with right_bottom.y on the +normal side and
                // left_top.y on the -normal side.
                m_uvs[index].x = m_cur_atlas.m_left_top[tex_index].x;
                m_uvs[index + 1].x = m_cur_atlas.m_left_top[tex_index].x;
                m_uvs[index + 2].x = m_cur_atlas.m_right_bottom[tex_index].x;
                m_uvs[index + 3].x = m_cur_atlas.m_right_bottom[tex_index].x;

                m_uvs[index + 2].y = m_cur_atlas.m_left_top[tex_index].y;
                m_uvs[index + 3].y = m_cur_atlas.m_right_bottom[tex_index].y;

                m_uvs[index].y = m_cur_atlas.m_right_bottom[tex_index].y;
                m_uvs[index + 1].y = m_cur_atlas.m_left_top[tex_index].y;

                m_quad_index++;
            }
        }
    }
}
