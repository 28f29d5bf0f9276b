/*
 * Builds the vertex, UV and color buffers of the UI render layers. The constructor sets up the
 * atlas rectangle table, the font and a fixed pool of UI elements. Each frame, Draw walks every
 * render layer in turn. For each layer, StartDrawing points the shared buffers (m_vertices, m_uvs,
 * m_colors) and the quad counter at that layer, the drawing methods append four-vertex quads at
 * m_quad_index, and EndDrawing hands the count used back to the layer. The BG layer gets one
 * background quad that keeps its aspect ratio and can fade out, the BASE layer gets the live
 * elements in sort order, and the string methods emit one textured quad per non-space character,
 * so every drawing call has to fall between StartDrawing and EndDrawing.
 */
using UnityEngine;


namespace Overload
{
	public partial class UIManager
	{
		/// <summary>
		/// Number of GameAtlas objects InitAtlasUVs creates; only index 0 gets rectangles here
		/// (from InitAtlas0), so a larger count would add atlases whose coordinates this file never
		/// sets.
		/// </summary>
		const int NUM_ATLASES = 1;
		
		/// <summary>
		/// Number of FontInfo objects InitAtlasUVs creates; only m_font[0] gets character data and
		/// becomes m_cur_font.
		/// </summary>
		const int NUM_FONTS = 1;
		/// <summary>
		/// Added, times scale, to the start x of every string in all three DrawString methods; at
		/// scale 10 the text moves 1.35 units right.
		/// </summary>
		const float STRING_OFFSETX = 0.135f;
		/// <summary>
		/// Subtracted, times scale, from the string's y before glyphs are placed; because vertex y
		/// is the negated position, at scale 10 this raises the text 13.8 units on screen.
		/// </summary>
		const float STRING_OFFSETY = 1.38f;
		/// <summary>
		/// Segment count for a full circle; RADIANS_ARC360 and ARC_SEGMENT are both derived from
		/// it.
		/// </summary>
		public const int ARC360_SEGMENTS = 32;
		/// <summary>
		/// This is an angle step in radians. Example: 2π / 32 ≈ 0.196 rad, which
		/// is 11.25°.
		/// </summary>
		public const float RADIANS_ARC360 = 2f * Mathf.PI / ARC360_SEGMENTS;
		/// <summary>
		/// Finer full-circle segment count: RADIANS_ARC3602 is 2π / 64 ≈ 0.098 rad, or 5.625° per
		/// step.
		/// </summary>
		public const int ARC360_SEGMENTS2 = 64;
		public const float RADIANS_ARC3602 = 2f * Mathf.PI / ARC360_SEGMENTS2;

		/// <summary>
		/// Segment count for a quarter circle; 8 per 90° gives the same step size as 32 per full
		/// circle.
		/// </summary>
		public const int ARC90_SEGMENTS = 8;
		/// <summary>
		/// This quarter-turn step is π/2 / 8 ≈ 0.196 rad, the same size as RADIANS_ARC360.
		/// </summary>
		public const float RADIANS_ARC90 = Mathf.PI * 0.5f / ARC90_SEGMENTS;
		
		// for sorted ui elements
		public const int SORT_LOW1 = 1000;
		public const int SORT_LOW2 = 1500;
		public const int SORT_LOW3 = 2000;
		/// <summary>
		/// The sort values form three bands (low, medium, high) whose first values are 3000 apart,
		/// each band holding three steps 500 apart.
		/// </summary>
		public const int SORT_MEDIUM1 = 4000;
		public const int SORT_MEDIUM2 = 4500;
		public const int SORT_MEDIUM3 = 5000;
		public const int SORT_HIGH1 = 7000;
		public const int SORT_HIGH2 = 7500;
		public const int SORT_HIGH3 = 8000;
		
		/// <summary>
		/// Size of the UIElement pool and of m_sorter and m_sort_used; the constructor creates all
		/// 100 elements, and Draw scans every slot once for each sort place.
		/// </summary>
		public const int MAX_ELEMENTS = 100;

		/// <summary>
		/// 16 / 9 ≈ 1.778, the value m_screen_ratio starts at; it matches SIDE_OFFSET / TOP_OFFSET
		/// (640 / 360).
		/// </summary>
		public const float DEFAULT_RATIO = 16f / 9f;
		
		/// <summary>
		/// One GameAtlas per NUM_ATLASES, created and filled by InitAtlasUVs.
		/// </summary>
		public GameAtlas[] m_atlas;
		/// <summary>
		/// Chosen by StartDrawing from the layer's atlas index; nothing in this file sets it before
		/// the first StartDrawing, and it keeps its previous value when a layer's index is out of
		/// range.
		/// </summary>
		public GameAtlas m_cur_atlas;

		public FontInfo[] m_font;
		/// <summary>
		/// Read by all three DrawString methods for each character's offset, size, UV corners and
		/// advance.
		/// </summary>
		public FontInfo m_cur_font;

		public Vector3[] m_vertices;		//	points to affected render layer only
		public Vector2 [] m_uvs;
		public Color[]	m_colors;
		/// <summary>
		/// Quad capacity of the layer given to StartDrawing; DrawBackground and the string methods
		/// write a quad only while m_quad_index is below it.
		/// </summary>
		public int m_num_total_quads;
		/// <summary>
		/// Next free quad; its four vertices start at m_quad_index * 4, so quad 3 uses entries 12
		/// to 15. StartDrawing resets it to 0, and EndDrawing passes it to the layer as the number
		/// of quads written.
		/// </summary>
		public int m_quad_index;
		/// <summary>
		/// Depth written to every vertex here; StartDrawing sets it to 500 and no method in this
		/// file changes it.
		/// </summary>
		public float m_z_offset;
		/// <summary>
		/// Layer last passed to StartDrawing; EndDrawing reports the quad count to it.
		/// </summary>
		UnityRenderLayer m_url_drawing;
		
		/// <summary>
		/// Number of sort places Draw visits; an alive element is drawn only if its m_sorter value
		/// is below this count.
		/// </summary>
		public int m_num_elements;
		public int m_next_element;

		public UIElement[] m_ui_element;		//	array of UI Elements;
		public int[] m_sorter;					//	box j goes to position m_sorter[j] on a sorted array list
		public bool[] m_sort_used;				//	flag to see if the sorter position is already taken

		/// <summary>
		/// Capacity of the selection-list arrays; m_sl_dir and m_sl_score are allocated at this
		/// size here.
		/// </summary>
		public const int MAX_SL = 128;
		public bool m_sl_prev_valid;
		public Vector2 m_sl_prev_pos;
		/// <summary>
		/// Count of selection-list entries; Draw sets it to 0 at the start of every frame, before
		/// any element draws.
		/// </summary>
		public int m_sl_num;
		public Vector2[] m_sl_pos;
		public int[] m_sl_menu_select;
		public Vector2[] m_sl_dir = new Vector2[MAX_SL];
		public float[] m_sl_score = new float[MAX_SL];
		public float m_ui_ratio = 1f;
		public float m_screen_ratio = DEFAULT_RATIO;
		public int m_select_dir = 1;

		/// <summary>
		/// Owning game manager; the constructor reads the length of its m_ui_render_layer, and
		/// ShowBackground reads textures from its m_ui_bg_texture.
		/// </summary>
		public GameManager gm;
		/// <summary>
		/// One slot per entry of gm.m_ui_render_layer. Draw indexes it with UIRenderLayer.BG and
		/// UIRenderLayer.BASE, so both must be valid indices. The constructor allocates the array
		/// but assigns no entries.
		/// </summary>
		public UnityRenderLayer[] url;


		public int m_menu_selection;				//	contains state of current submenu
		public int m_mouse_menu_selection;				//	contains state of current submenu

		/// <summary>
		/// This equals RADIANS_ARC360 (2π / 32), but it is a mutable static field.
		/// </summary>
		public static float ARC_SEGMENT = (2f * Mathf.PI / ARC360_SEGMENTS);			//	same name for fixed UI and selection list

		/// <summary>
		/// DrawBackground centers its quad on this point, using the negated y.
		/// </summary>
		public static Vector2 SCREEN_CENTER = Vector2.zero;						//	set at init

		/// <summary>
		/// DrawBackground uses this as the background's half-height and as the height it scales the
		/// view's half-width from.
		/// </summary>
		public static float TOP_OFFSET = 360f;					// From center of screen up
		public static float SIDE_OFFSET = 640f;		// From center of screen left, 16 / 9 ratio

		public static bool ui_bg_dark = false;

		public static float UI_TOP;
		public static float UI_BOTTOM;
		public static float UI_LEFT;
		public static float UI_RIGHT;



		public Vector2 m_mouse_pos;
		public Vector2 m_last_mouse_pos;		// from right mouse button menus...
		public Vector2 m_raw_mouse_pos;			// from raw input, for when mouse is locked
		public RaycastHit m_raycast_hit;
		public bool m_menu_use_mouse = true;

		//	Colors used for UI
		//	hue, sat, bri
		public Color m_col_damage  = HSBColor.ConvertToColor(0.05f, 0.8f, 1f);
		/// <summary>
		/// Hue is a fraction of the color wheel, so 0, 0.33 and 0.66 give red, green and blue at
		/// full saturation and brightness.
		/// </summary>
		public Color m_col_red     = HSBColor.ConvertToColor(0f, 1f, 1f);
		public Color m_col_green   = HSBColor.ConvertToColor(0.33f, 1f, 1f);
		public Color m_col_blue    = HSBColor.ConvertToColor(0.66f, 1f, 1f);
		public Color m_col_white   = HSBColor.ConvertToColor(0f, 0f, 1f);
		public Color m_col_gray    = HSBColor.ConvertToColor(0f, 0f, 0.6f);
		public Color m_col_black   = HSBColor.ConvertToColor(0f, 0f, 0f);
		/// <summary>
		/// m_col_ui0 to m_col_ui4 step hue up by 0.01, saturation down by 0.02 and brightness up by
		/// 0.1, going from (0.07, 0.94, 0.6) to (0.11, 0.86, 1.0).
		/// </summary>
		public Color m_col_ui0     = HSBColor.ConvertToColor(0.07f, 0.94f, 0.6f);
		public Color m_col_ui1     = HSBColor.ConvertToColor(0.08f, 0.92f, 0.7f);
		public Color m_col_ui2     = HSBColor.ConvertToColor(0.09f, 0.9f, 0.8f);
		public Color m_col_ui3     = HSBColor.ConvertToColor(0.1f, 0.88f, 0.9f);
		public Color m_col_ui4     = HSBColor.ConvertToColor(0.11f, 0.86f, 1.0f);
		//	background fade control
		public float ui_bg_fade = 0f;			// 0.0 = no background fade, 1.0 = full background fade
		/// <summary>
		/// Set by HideBackground and cleared by ShowBackground; while it is true, each
		/// DrawBackground raises ui_bg_fade toward 1.
		/// </summary>
		public bool m_bg_fade = false;
		/// <summary>
		/// Width over height of the background texture shown last; it starts at 1 and
		/// ShowBackground updates it.
		/// </summary>
		float bg_ratio = 1f;
		/// <summary>
		/// Recomputed as 1 - ui_bg_fade at each DrawBackground; at 0 or below the background quad
		/// is not written.
		/// </summary>
		public float m_bg_alpha = 1f;

		/// <summary>
		/// InitUISizes, InitAtlasUVs and InitSelectionList run before the element pool, the url
		/// slots and the sorter arrays are created, so those fields are still null while they run.
		/// </summary>
		public UIManager(GameManager g)
		{ 
			gm = g;

			InitUISizes();
			InitAtlasUVs();
			InitSelectionList();

			m_ui_element = new UIElement[MAX_ELEMENTS];
			for (int i = 0; i < MAX_ELEMENTS; i++)
				m_ui_element[i] = new UIElement(this);

			// Sized to match the game's UI render layers, so Draw visits one slot per layer.
			url = new UnityRenderLayer[gm.m_ui_render_layer.Length];

			// Both sorter arrays match the element pool, so m_sorter[j] and m_sort_used[j] exist
			// for every element slot j.
			m_sorter = new int [MAX_ELEMENTS];
			m_sort_used = new bool [MAX_ELEMENTS];
		}
		
		/// <summary>
		/// Fills atlas 0's table with one pixel rectangle per AtlasIndex0 entry, each given as
		/// left, top, width and height inside a 2048 by 2048 texture. Any array element not
		/// assigned below keeps its default value.
		/// </summary>
		public void InitAtlas0(GameAtlas atlas)
		{
			atlas.m_width = 2048;
			atlas.m_height = 2048;

			// Sized by the enum's __LENGTH member, so each index cast from AtlasIndex0 below must
			// come before __LENGTH in the enum.
			atlas.m_coordinates = new AtlasCoord[(int)AtlasIndex0.__LENGTH];

			// Each entry takes four assignments (left, top, width, height); a new AtlasIndex0
			// entry needs its own block like this to get a rectangle.
			atlas.m_coordinates[(int)AtlasIndex0.SWIPE_INDICATOR].left = 1251;
			atlas.m_coordinates[(int)AtlasIndex0.SWIPE_INDICATOR].top = 1;
			atlas.m_coordinates[(int)AtlasIndex0.SWIPE_INDICATOR].width = 299;
			atlas.m_coordinates[(int)AtlasIndex0.SWIPE_INDICATOR].height = 299;
			atlas.m_coordinates[(int)AtlasIndex0.SWIPE_COMPLETE].left = 950;
			atlas.m_coordinates[(int)AtlasIndex0.SWIPE_COMPLETE].top = 1;
			atlas.m_coordinates[(int)AtlasIndex0.SWIPE_COMPLETE].width = 299;
			atlas.m_coordinates[(int)AtlasIndex0.SWIPE_COMPLETE].height = 299;
			atlas.m_coordinates[(int)AtlasIndex0.TICK].left = 331;
			atlas.m_coordinates[(int)AtlasIndex0.TICK].top = 603;
			atlas.m_coordinates[(int)AtlasIndex0.TICK].width = 163;
			atlas.m_coordinates[(int)AtlasIndex0.TICK].height = 163;
			atlas.m_coordinates[(int)AtlasIndex0.NEW].left = 768;
			atlas.m_coordinates[(int)AtlasIndex0.NEW].top = 665;
			atlas.m_coordinates[(int)AtlasIndex0.NEW].width = 163;
			atlas.m_coordinates[(int)AtlasIndex0.NEW].height = 163;
			atlas.m_coordinates[(int)AtlasIndex0.NO_NEW].left = 1530;
			atlas.m_coordinates[(int)AtlasIndex0.NO_NEW].top = 611;
			atlas.m_coordinates[(int)AtlasIndex0.NO_NEW].width = 163;
			atlas.m_coordinates[(int)AtlasIndex0.NO_NEW].height = 163;
			atlas.m_coordinates[(int)AtlasIndex0.X].left = 166;
			atlas.m_coordinates[(int)AtlasIndex0.X].top = 603;
			atlas.m_coordinates[(int)AtlasIndex0.X].width = 163;
			atlas.m_coordinates[(int)AtlasIndex0.X].height = 163;
			atlas.m_coordinates[(int)AtlasIndex0.RIGHT].left = 962;
			atlas.m_coordinates[(int)AtlasIndex0.RIGHT].top = 500;
			atlas.m_coordinates[(int)AtlasIndex0.RIGHT].width = 163;
			atlas.m_coordinates[(int)AtlasIndex0.RIGHT].height = 163;
			atlas.m_coordinates[(int)AtlasIndex0.LEFT].left = 797;
			atlas.m_coordinates[(int)AtlasIndex0.LEFT].top = 500;
			atlas.m_coordinates[(int)AtlasIndex0.LEFT].width = 163;
			atlas.m_coordinates[(int)AtlasIndex0.LEFT].height = 163;
			atlas.m_coordinates[(int)AtlasIndex0.DOWN].left = 933;
			atlas.m_coordinates[(int)AtlasIndex0.DOWN].top = 665;
			atlas.m_coordinates[(int)AtlasIndex0.DOWN].width = 163;
			atlas.m_coordinates[(int)AtlasIndex0.DOWN].height = 163;
			atlas.m_coordinates[(int)AtlasIndex0.UP].left = 1734;
			atlas.m_coordinates[(int)AtlasIndex0.UP].top = 591;
			atlas.m_coordinates[(int)AtlasIndex0.UP].width = 163;
			atlas.m_coordinates[(int)AtlasIndex0.UP].height = 163;
			atlas.m_coordinates[(int)AtlasIndex0.LOCK_CLOSED].left = 1;
			atlas.m_coordinates[(int)AtlasIndex0.LOCK_CLOSED].top = 603;
			atlas.m_coordinates[(int)AtlasIndex0.LOCK_CLOSED].width = 163;
			atlas.m_coordinates[(int)AtlasIndex0.LOCK_CLOSED].height = 163;
			atlas.m_coordinates[(int)AtlasIndex0.LOCK_OPEN].left = 603;
			atlas.m_coordinates[(int)AtlasIndex0.LOCK_OPEN].top = 533;
			atlas.m_coordinates[(int)AtlasIndex0.LOCK_OPEN].width = 163;
			atlas.m_coordinates[(int)AtlasIndex0.LOCK_OPEN].height = 163;
			atlas.m_coordinates[(int)AtlasIndex0.DEMON_HEAD].left = 261;
			atlas.m_coordinates[(int)AtlasIndex0.DEMON_HEAD].top = 1110;
			atlas.m_coordinates[(int)AtlasIndex0.DEMON_HEAD].width = 112;
			atlas.m_coordinates[(int)AtlasIndex0.DEMON_HEAD].height = 128;
			atlas.m_coordinates[(int)AtlasIndex0.SUPERCHARGE_BIG].left = 629;
			atlas.m_coordinates[(int)AtlasIndex0.SUPERCHARGE_BIG].top = 1110;
			atlas.m_coordinates[(int)AtlasIndex0.SUPERCHARGE_BIG].width = 99;
			atlas.m_coordinates[(int)AtlasIndex0.SUPERCHARGE_BIG].height = 120;
			atlas.m_coordinates[(int)AtlasIndex0.TEAM_VIRUS_ICON].left = 1554;
			atlas.m_coordinates[(int)AtlasIndex0.TEAM_VIRUS_ICON].top = 1113;
			atlas.m_coordinates[(int)AtlasIndex0.TEAM_VIRUS_ICON].width = 103;
			atlas.m_coordinates[(int)AtlasIndex0.TEAM_VIRUS_ICON].height = 103;
			atlas.m_coordinates[(int)AtlasIndex0.SELECT_EXIT_BOT].left = 1;
			atlas.m_coordinates[(int)AtlasIndex0.SELECT_EXIT_BOT].top = 1110;
			atlas.m_coordinates[(int)AtlasIndex0.SELECT_EXIT_BOT].width = 128;
			atlas.m_coordinates[(int)AtlasIndex0.SELECT_EXIT_BOT].height = 128;
			atlas.m_coordinates[(int)AtlasIndex0.NEW_RESOLUTION].left = 1841;
			atlas.m_coordinates[(int)AtlasIndex0.NEW_RESOLUTION].top = 1003;
			atlas.m_coordinates[(int)AtlasIndex0.NEW_RESOLUTION].width = 128;
			atlas.m_coordinates[(int)AtlasIndex0.NEW_RESOLUTION].height = 128;
			atlas.m_coordinates[(int)AtlasIndex0.TRACKER].left = 131;
			atlas.m_coordinates[(int)AtlasIndex0.TRACKER].top = 1110;
			atlas.m_coordinates[(int)AtlasIndex0.TRACKER].width = 128;
			atlas.m_coordinates[(int)AtlasIndex0.TRACKER].height = 128;
			atlas.m_coordinates[(int)AtlasIndex0.CORE_STAR].left = 1660;
			atlas.m_coordinates[(int)AtlasIndex0.CORE_STAR].top = 1026;
			atlas.m_coordinates[(int)AtlasIndex0.CORE_STAR].width = 128;
			atlas.m_coordinates[(int)AtlasIndex0.CORE_STAR].height = 128;
			atlas.m_coordinates[(int)AtlasIndex0.DOT].left = 1750;
			atlas.m_coordinates[(int)AtlasIndex0.DOT].top = 349;
			atlas.m_coordinates[(int)AtlasIndex0.DOT].width = 16;
			atlas.m_coordinates[(int)AtlasIndex0.DOT].height = 16;
			atlas.m_coordinates[(int)AtlasIndex0.RADIAL_SMALL].left = 496;
			atlas.m_coordinates[(int)AtlasIndex0.RADIAL_SMALL].top = 737;
			atlas.m_coordinates[(int)AtlasIndex0.RADIAL_SMALL].width = 64;
			atlas.m_coordinates[(int)AtlasIndex0.RADIAL_SMALL].height = 64;
			atlas.m_coordinates[(int)AtlasIndex0.VERTICAL_GAUGE].left = 2015;
			atlas.m_coordinates[(int)AtlasIndex0.VERTICAL_GAUGE].top = 261;
			atlas.m_coordinates[(int)AtlasIndex0.VERTICAL_GAUGE].width = 16;
			atlas.m_coordinates[(int)AtlasIndex0.VERTICAL_GAUGE].height = 128;
			atlas.m_coordinates[(int)AtlasIndex0.HORIZONTAL_GAUGE].left = 1127;
			atlas.m_coordinates[(int)AtlasIndex0.HORIZONTAL_GAUGE].top = 500;
			atlas.m_coordinates[(int)AtlasIndex0.HORIZONTAL_GAUGE].width = 16;
			atlas.m_coordinates[(int)AtlasIndex0.HORIZONTAL_GAUGE].height = 128;
			atlas.m_coordinates[(int)AtlasIndex0.WALL_LEFT].left = 950;
			atlas.m_coordinates[(int)AtlasIndex0.WALL_LEFT].top = 302;
			atlas.m_coordinates[(int)AtlasIndex0.WALL_LEFT].width = 196;
			atlas.m_coordinates[(int)AtlasIndex0.WALL_LEFT].height = 196;
			atlas.m_coordinates[(int)AtlasIndex0.WALL_RIGHT].left = 1779;
			atlas.m_coordinates[(int)AtlasIndex0.WALL_RIGHT].top = 1;
			atlas.m_coordinates[(int)AtlasIndex0.WALL_RIGHT].width = 196;
			atlas.m_coordinates[(int)AtlasIndex0.WALL_RIGHT].height = 196;
			atlas.m_coordinates[(int)AtlasIndex0.GRAVITY_RIGHT].left = 1148;
			atlas.m_coordinates[(int)AtlasIndex0.GRAVITY_RIGHT].top = 302;
			atlas.m_coordinates[(int)AtlasIndex0.GRAVITY_RIGHT].width = 194;
			atlas.m_coordinates[(int)AtlasIndex0.GRAVITY_RIGHT].height = 194;
			atlas.m_coordinates[(int)AtlasIndex0.GRAVITY_LEFT].left = 1552;
			atlas.m_coordinates[(int)AtlasIndex0.GRAVITY_LEFT].top = 219;
			atlas.m_coordinates[(int)AtlasIndex0.GRAVITY_LEFT].width = 196;
			atlas.m_coordinates[(int)AtlasIndex0.GRAVITY_LEFT].height = 196;
			atlas.m_coordinates[(int)AtlasIndex0.GRAVITY_UP].left = 1344;
			atlas.m_coordinates[(int)AtlasIndex0.GRAVITY_UP].top = 302;
			atlas.m_coordinates[(int)AtlasIndex0.GRAVITY_UP].width = 194;
			atlas.m_coordinates[(int)AtlasIndex0.GRAVITY_UP].height = 194;
			atlas.m_coordinates[(int)AtlasIndex0.MINE_BIG].left = 598;
			atlas.m_coordinates[(int)AtlasIndex0.MINE_BIG].top = 698;
			atlas.m_coordinates[(int)AtlasIndex0.MINE_BIG].width = 144;
			atlas.m_coordinates[(int)AtlasIndex0.MINE_BIG].height = 128;
			atlas.m_coordinates[(int)AtlasIndex0.EXIT_TRIANGLE].left = 1779;
			atlas.m_coordinates[(int)AtlasIndex0.EXIT_TRIANGLE].top = 199;
			atlas.m_coordinates[(int)AtlasIndex0.EXIT_TRIANGLE].width = 196;
			atlas.m_coordinates[(int)AtlasIndex0.EXIT_TRIANGLE].height = 196;
			atlas.m_coordinates[(int)AtlasIndex0.CTF_FLAG_YELLOW].left = 1104;
			atlas.m_coordinates[(int)AtlasIndex0.CTF_FLAG_YELLOW].top = 1113;
			atlas.m_coordinates[(int)AtlasIndex0.CTF_FLAG_YELLOW].width = 112;
			atlas.m_coordinates[(int)AtlasIndex0.CTF_FLAG_YELLOW].height = 112;
			atlas.m_coordinates[(int)AtlasIndex0.VERTICAL_LINE].left = 2015;
			atlas.m_coordinates[(int)AtlasIndex0.VERTICAL_LINE].top = 131;
			atlas.m_coordinates[(int)AtlasIndex0.VERTICAL_LINE].width = 16;
			atlas.m_coordinates[(int)AtlasIndex0.VERTICAL_LINE].height = 128;
			atlas.m_coordinates[(int)AtlasIndex0.SNIPER_CENTER].left = 1977;
			atlas.m_coordinates[(int)AtlasIndex0.SNIPER_CENTER].top = 151;
			atlas.m_coordinates[(int)AtlasIndex0.SNIPER_CENTER].width = 36;
			atlas.m_coordinates[(int)AtlasIndex0.SNIPER_CENTER].height = 148;
			atlas.m_coordinates[(int)AtlasIndex0.HORIZONTAL_LINE].left = 1750;
			atlas.m_coordinates[(int)AtlasIndex0.HORIZONTAL_LINE].top = 219;
			atlas.m_coordinates[(int)AtlasIndex0.HORIZONTAL_LINE].width = 16;
			atlas.m_coordinates[(int)AtlasIndex0.HORIZONTAL_LINE].height = 128;
			atlas.m_coordinates[(int)AtlasIndex0.SNIPER_UP].left = 1977;
			atlas.m_coordinates[(int)AtlasIndex0.SNIPER_UP].top = 1;
			atlas.m_coordinates[(int)AtlasIndex0.SNIPER_UP].width = 36;
			atlas.m_coordinates[(int)AtlasIndex0.SNIPER_UP].height = 148;
			atlas.m_coordinates[(int)AtlasIndex0.HORIZONTAL_LINE_RED].left = 2015;
			atlas.m_coordinates[(int)AtlasIndex0.HORIZONTAL_LINE_RED].top = 1;
			atlas.m_coordinates[(int)AtlasIndex0.HORIZONTAL_LINE_RED].width = 16;
			atlas.m_coordinates[(int)AtlasIndex0.HORIZONTAL_LINE_RED].height = 128;
			atlas.m_coordinates[(int)AtlasIndex0.SNIPER_DOWN].left = 1977;
			atlas.m_coordinates[(int)AtlasIndex0.SNIPER_DOWN].top = 301;
			atlas.m_coordinates[(int)AtlasIndex0.SNIPER_DOWN].width = 36;
			atlas.m_coordinates[(int)AtlasIndex0.SNIPER_DOWN].height = 148;
			// This 600 by 600 entry at the corner (1, 1) is also the index InitAtlasUVs passes to
			// the font's InitTextUVs.
			atlas.m_coordinates[(int)AtlasIndex0.MINIMAP_CIRCLE].left = 1;
			atlas.m_coordinates[(int)AtlasIndex0.MINIMAP_CIRCLE].top = 1;
			atlas.m_coordinates[(int)AtlasIndex0.MINIMAP_CIRCLE].width = 600;
			atlas.m_coordinates[(int)AtlasIndex0.MINIMAP_CIRCLE].height = 600;
			atlas.m_coordinates[(int)AtlasIndex0.BOT_LIVES].left = 797;
			atlas.m_coordinates[(int)AtlasIndex0.BOT_LIVES].top = 339;
			atlas.m_coordinates[(int)AtlasIndex0.BOT_LIVES].width = 151;
			atlas.m_coordinates[(int)AtlasIndex0.BOT_LIVES].height = 151;
			atlas.m_coordinates[(int)AtlasIndex0.SHIELD].left = 1899;
			atlas.m_coordinates[(int)AtlasIndex0.SHIELD].top = 591;
			atlas.m_coordinates[(int)AtlasIndex0.SHIELD].width = 139;
			atlas.m_coordinates[(int)AtlasIndex0.SHIELD].height = 139;
			atlas.m_coordinates[(int)AtlasIndex0.ENERGY].left = 1707;
			atlas.m_coordinates[(int)AtlasIndex0.ENERGY].top = 756;
			atlas.m_coordinates[(int)AtlasIndex0.ENERGY].width = 134;
			atlas.m_coordinates[(int)AtlasIndex0.ENERGY].height = 134;
			atlas.m_coordinates[(int)AtlasIndex0.CROSS].left = 971;
			atlas.m_coordinates[(int)AtlasIndex0.CROSS].top = 983;
			atlas.m_coordinates[(int)AtlasIndex0.CROSS].width = 131;
			atlas.m_coordinates[(int)AtlasIndex0.CROSS].height = 131;
			atlas.m_coordinates[(int)AtlasIndex0.CIRCLE_GAUGE_LARGE].left = 603;
			atlas.m_coordinates[(int)AtlasIndex0.CIRCLE_GAUGE_LARGE].top = 339;
			atlas.m_coordinates[(int)AtlasIndex0.CIRCLE_GAUGE_LARGE].width = 192;
			atlas.m_coordinates[(int)AtlasIndex0.CIRCLE_GAUGE_LARGE].height = 192;
			atlas.m_coordinates[(int)AtlasIndex0.ARROW_OUT].left = 1540;
			atlas.m_coordinates[(int)AtlasIndex0.ARROW_OUT].top = 417;
			atlas.m_coordinates[(int)AtlasIndex0.ARROW_OUT].width = 192;
			atlas.m_coordinates[(int)AtlasIndex0.ARROW_OUT].height = 192;
			atlas.m_coordinates[(int)AtlasIndex0.PRIORITY_BAR].left = 1148;
			atlas.m_coordinates[(int)AtlasIndex0.PRIORITY_BAR].top = 498;
			atlas.m_coordinates[(int)AtlasIndex0.PRIORITY_BAR].width = 192;
			atlas.m_coordinates[(int)AtlasIndex0.PRIORITY_BAR].height = 192;
			atlas.m_coordinates[(int)AtlasIndex0.TRIANGLE].left = 1695;
			atlas.m_coordinates[(int)AtlasIndex0.TRIANGLE].top = 611;
			atlas.m_coordinates[(int)AtlasIndex0.TRIANGLE].width = 33;
			atlas.m_coordinates[(int)AtlasIndex0.TRIANGLE].height = 115;
			atlas.m_coordinates[(int)AtlasIndex0.MODULE_BOX].left = 1493;
			atlas.m_coordinates[(int)AtlasIndex0.MODULE_BOX].top = 686;
			atlas.m_coordinates[(int)AtlasIndex0.MODULE_BOX].width = 33;
			atlas.m_coordinates[(int)AtlasIndex0.MODULE_BOX].height = 115;
			atlas.m_coordinates[(int)AtlasIndex0.MODULE_ARROW].left = 1987;
			atlas.m_coordinates[(int)AtlasIndex0.MODULE_ARROW].top = 868;
			atlas.m_coordinates[(int)AtlasIndex0.MODULE_ARROW].width = 33;
			atlas.m_coordinates[(int)AtlasIndex0.MODULE_ARROW].height = 115;
			atlas.m_coordinates[(int)AtlasIndex0.CIRCLE_GAUGE_SMALL].left = 1750;
			atlas.m_coordinates[(int)AtlasIndex0.CIRCLE_GAUGE_SMALL].top = 397;
			atlas.m_coordinates[(int)AtlasIndex0.CIRCLE_GAUGE_SMALL].width = 192;
			atlas.m_coordinates[(int)AtlasIndex0.CIRCLE_GAUGE_SMALL].height = 192;
			atlas.m_coordinates[(int)AtlasIndex0.ARROW_HEAD_A].left = 1;
			atlas.m_coordinates[(int)AtlasIndex0.ARROW_HEAD_A].top = 976;
			atlas.m_coordinates[(int)AtlasIndex0.ARROW_HEAD_A].width = 148;
			atlas.m_coordinates[(int)AtlasIndex0.ARROW_HEAD_A].height = 132;
			atlas.m_coordinates[(int)AtlasIndex0.ARROW_HEAD_B].left = 151;
			atlas.m_coordinates[(int)AtlasIndex0.ARROW_HEAD_B].top = 976;
			atlas.m_coordinates[(int)AtlasIndex0.ARROW_HEAD_B].width = 148;
			atlas.m_coordinates[(int)AtlasIndex0.ARROW_HEAD_B].height = 132;
			atlas.m_coordinates[(int)AtlasIndex0.COLLECTION_A1].left = 842;
			atlas.m_coordinates[(int)AtlasIndex0.COLLECTION_A1].top = 1117;
			atlas.m_coordinates[(int)AtlasIndex0.COLLECTION_A1].width = 109;
			atlas.m_coordinates[(int)AtlasIndex0.COLLECTION_A1].height = 109;
			atlas.m_coordinates[(int)AtlasIndex0.COLLECTION_A2].left = 1790;
			atlas.m_coordinates[(int)AtlasIndex0.COLLECTION_A2].top = 1133;
			atlas.m_coordinates[(int)AtlasIndex0.COLLECTION_A2].width = 109;
			atlas.m_coordinates[(int)AtlasIndex0.COLLECTION_A2].height = 109;
			atlas.m_coordinates[(int)AtlasIndex0.MODULE_BUTTON].left = 1843;
			atlas.m_coordinates[(int)AtlasIndex0.MODULE_BUTTON].top = 868;
			atlas.m_coordinates[(int)AtlasIndex0.MODULE_BUTTON].width = 142;
			atlas.m_coordinates[(int)AtlasIndex0.MODULE_BUTTON].height = 133;
			atlas.m_coordinates[(int)AtlasIndex0.MODULE_CONTROLS].left = 1944;
			atlas.m_coordinates[(int)AtlasIndex0.MODULE_CONTROLS].top = 451;
			atlas.m_coordinates[(int)AtlasIndex0.MODULE_CONTROLS].width = 100;
			atlas.m_coordinates[(int)AtlasIndex0.MODULE_CONTROLS].height = 132;
			atlas.m_coordinates[(int)AtlasIndex0.MODULE_STAMP_SHIELD].left = 1234;
			atlas.m_coordinates[(int)AtlasIndex0.MODULE_STAMP_SHIELD].top = 692;
			atlas.m_coordinates[(int)AtlasIndex0.MODULE_STAMP_SHIELD].width = 100;
			atlas.m_coordinates[(int)AtlasIndex0.MODULE_STAMP_SHIELD].height = 132;
			atlas.m_coordinates[(int)AtlasIndex0.MODULE_STAMP_COOLING].left = 703;
			atlas.m_coordinates[(int)AtlasIndex0.MODULE_STAMP_COOLING].top = 976;
			atlas.m_coordinates[(int)AtlasIndex0.MODULE_STAMP_COOLING].width = 132;
			atlas.m_coordinates[(int)AtlasIndex0.MODULE_STAMP_COOLING].height = 132;
			atlas.m_coordinates[(int)AtlasIndex0.MODULE_ENERGY].left = 496;
			atlas.m_coordinates[(int)AtlasIndex0.MODULE_ENERGY].top = 603;
			atlas.m_coordinates[(int)AtlasIndex0.MODULE_ENERGY].width = 100;
			atlas.m_coordinates[(int)AtlasIndex0.MODULE_ENERGY].height = 132;
			atlas.m_coordinates[(int)AtlasIndex0.MODULE_STAMP_CONCUSSION].left = 435;
			atlas.m_coordinates[(int)AtlasIndex0.MODULE_STAMP_CONCUSSION].top = 976;
			atlas.m_coordinates[(int)AtlasIndex0.MODULE_STAMP_CONCUSSION].width = 132;
			atlas.m_coordinates[(int)AtlasIndex0.MODULE_STAMP_CONCUSSION].height = 132;
			atlas.m_coordinates[(int)AtlasIndex0.MODULE_STAMP_PUNCH].left = 301;
			atlas.m_coordinates[(int)AtlasIndex0.MODULE_STAMP_PUNCH].top = 976;
			atlas.m_coordinates[(int)AtlasIndex0.MODULE_STAMP_PUNCH].width = 132;
			atlas.m_coordinates[(int)AtlasIndex0.MODULE_STAMP_PUNCH].height = 132;
			atlas.m_coordinates[(int)AtlasIndex0.MODULE_STAMP_AMMO].left = 1707;
			atlas.m_coordinates[(int)AtlasIndex0.MODULE_STAMP_AMMO].top = 892;
			atlas.m_coordinates[(int)AtlasIndex0.MODULE_STAMP_AMMO].width = 132;
			atlas.m_coordinates[(int)AtlasIndex0.MODULE_STAMP_AMMO].height = 132;
			atlas.m_coordinates[(int)AtlasIndex0.MODULE_STAMP_MAP].left = 837;
			atlas.m_coordinates[(int)AtlasIndex0.MODULE_STAMP_MAP].top = 983;
			atlas.m_coordinates[(int)AtlasIndex0.MODULE_STAMP_MAP].width = 132;
			atlas.m_coordinates[(int)AtlasIndex0.MODULE_STAMP_MAP].height = 132;
			atlas.m_coordinates[(int)AtlasIndex0.MODULE_STAMP_PULSE].left = 569;
			atlas.m_coordinates[(int)AtlasIndex0.MODULE_STAMP_PULSE].top = 976;
			atlas.m_coordinates[(int)AtlasIndex0.MODULE_STAMP_PULSE].width = 132;
			atlas.m_coordinates[(int)AtlasIndex0.MODULE_STAMP_PULSE].height = 132;
			atlas.m_coordinates[(int)AtlasIndex0.MODULE_STAMP_POWERUP].left = 1899;
			atlas.m_coordinates[(int)AtlasIndex0.MODULE_STAMP_POWERUP].top = 732;
			atlas.m_coordinates[(int)AtlasIndex0.MODULE_STAMP_POWERUP].width = 134;
			atlas.m_coordinates[(int)AtlasIndex0.MODULE_STAMP_POWERUP].height = 134;
			atlas.m_coordinates[(int)AtlasIndex0.MODULE_GAUGE1].left = 1442;
			atlas.m_coordinates[(int)AtlasIndex0.MODULE_GAUGE1].top = 1113;
			atlas.m_coordinates[(int)AtlasIndex0.MODULE_GAUGE1].width = 110;
			atlas.m_coordinates[(int)AtlasIndex0.MODULE_GAUGE1].height = 110;
			atlas.m_coordinates[(int)AtlasIndex0.MODULE_GAUGE2].left = 730;
			atlas.m_coordinates[(int)AtlasIndex0.MODULE_GAUGE2].top = 1117;
			atlas.m_coordinates[(int)AtlasIndex0.MODULE_GAUGE2].width = 110;
			atlas.m_coordinates[(int)AtlasIndex0.MODULE_GAUGE2].height = 110;
			atlas.m_coordinates[(int)AtlasIndex0.MODULE_GAUGE3].left = 1218;
			atlas.m_coordinates[(int)AtlasIndex0.MODULE_GAUGE3].top = 1113;
			atlas.m_coordinates[(int)AtlasIndex0.MODULE_GAUGE3].width = 110;
			atlas.m_coordinates[(int)AtlasIndex0.MODULE_GAUGE3].height = 110;
			atlas.m_coordinates[(int)AtlasIndex0.MODULE_GAUGE4].left = 1330;
			atlas.m_coordinates[(int)AtlasIndex0.MODULE_GAUGE4].top = 1113;
			atlas.m_coordinates[(int)AtlasIndex0.MODULE_GAUGE4].width = 110;
			atlas.m_coordinates[(int)AtlasIndex0.MODULE_GAUGE4].height = 110;
			atlas.m_coordinates[(int)AtlasIndex0.MODULE_GRAPHIC_SHIELD].left = 1098;
			atlas.m_coordinates[(int)AtlasIndex0.MODULE_GRAPHIC_SHIELD].top = 692;
			atlas.m_coordinates[(int)AtlasIndex0.MODULE_GRAPHIC_SHIELD].width = 134;
			atlas.m_coordinates[(int)AtlasIndex0.MODULE_GRAPHIC_SHIELD].height = 134;
			atlas.m_coordinates[(int)AtlasIndex0.MODULE_GAUGE5].left = 971;
			atlas.m_coordinates[(int)AtlasIndex0.MODULE_GAUGE5].top = 1116;
			atlas.m_coordinates[(int)AtlasIndex0.MODULE_GAUGE5].width = 110;
			atlas.m_coordinates[(int)AtlasIndex0.MODULE_GAUGE5].height = 110;
			atlas.m_coordinates[(int)AtlasIndex0.MODULE_SELECT].left = 1342;
			atlas.m_coordinates[(int)AtlasIndex0.MODULE_SELECT].top = 498;
			atlas.m_coordinates[(int)AtlasIndex0.MODULE_SELECT].width = 186;
			atlas.m_coordinates[(int)AtlasIndex0.MODULE_SELECT].height = 186;
			atlas.m_coordinates[(int)AtlasIndex0.ARROW_HEAD_1].left = 1659;
			atlas.m_coordinates[(int)AtlasIndex0.ARROW_HEAD_1].top = 1156;
			atlas.m_coordinates[(int)AtlasIndex0.ARROW_HEAD_1].width = 101;
			atlas.m_coordinates[(int)AtlasIndex0.ARROW_HEAD_1].height = 96;
			atlas.m_coordinates[(int)AtlasIndex0.ARROW_HEAD_2].left = 1901;
			atlas.m_coordinates[(int)AtlasIndex0.ARROW_HEAD_2].top = 1133;
			atlas.m_coordinates[(int)AtlasIndex0.ARROW_HEAD_2].width = 101;
			atlas.m_coordinates[(int)AtlasIndex0.ARROW_HEAD_2].height = 96;
			atlas.m_coordinates[(int)AtlasIndex0.ARROW_HEAD_3].left = 1554;
			atlas.m_coordinates[(int)AtlasIndex0.ARROW_HEAD_3].top = 1218;
			atlas.m_coordinates[(int)AtlasIndex0.ARROW_HEAD_3].width = 101;
			atlas.m_coordinates[(int)AtlasIndex0.ARROW_HEAD_3].height = 96;
			atlas.m_coordinates[(int)AtlasIndex0.CHECKBOX].left = 339;
			atlas.m_coordinates[(int)AtlasIndex0.CHECKBOX].top = 768;
			atlas.m_coordinates[(int)AtlasIndex0.CHECKBOX].width = 60;
			atlas.m_coordinates[(int)AtlasIndex0.CHECKBOX].height = 44;
			atlas.m_coordinates[(int)AtlasIndex0.BATTERY].left = 1;
			atlas.m_coordinates[(int)AtlasIndex0.BATTERY].top = 768;
			atlas.m_coordinates[(int)AtlasIndex0.BATTERY].width = 76;
			atlas.m_coordinates[(int)AtlasIndex0.BATTERY].height = 59;
			atlas.m_coordinates[(int)AtlasIndex0.EXIT_BUTTON1].left = 502;
			atlas.m_coordinates[(int)AtlasIndex0.EXIT_BUTTON1].top = 1110;
			atlas.m_coordinates[(int)AtlasIndex0.EXIT_BUTTON1].width = 125;
			atlas.m_coordinates[(int)AtlasIndex0.EXIT_BUTTON1].height = 125;
			atlas.m_coordinates[(int)AtlasIndex0.EXIT_BUTTON2].left = 375;
			atlas.m_coordinates[(int)AtlasIndex0.EXIT_BUTTON2].top = 1110;
			atlas.m_coordinates[(int)AtlasIndex0.EXIT_BUTTON2].width = 125;
			atlas.m_coordinates[(int)AtlasIndex0.EXIT_BUTTON2].height = 125;
			atlas.m_coordinates[(int)AtlasIndex0.MODULE_SLOT].left = 1342;
			atlas.m_coordinates[(int)AtlasIndex0.MODULE_SLOT].top = 686;
			atlas.m_coordinates[(int)AtlasIndex0.MODULE_SLOT].width = 149;
			atlas.m_coordinates[(int)AtlasIndex0.MODULE_SLOT].height = 149;
			atlas.m_coordinates[(int)AtlasIndex0.SERVER_BG_OPEN].left = 1104;
			atlas.m_coordinates[(int)AtlasIndex0.SERVER_BG_OPEN].top = 983;
			atlas.m_coordinates[(int)AtlasIndex0.SERVER_BG_OPEN].width = 137;
			atlas.m_coordinates[(int)AtlasIndex0.SERVER_BG_OPEN].height = 128;
			atlas.m_coordinates[(int)AtlasIndex0.SERVER_BG_LOCKED].left = 1382;
			atlas.m_coordinates[(int)AtlasIndex0.SERVER_BG_LOCKED].top = 983;
			atlas.m_coordinates[(int)AtlasIndex0.SERVER_BG_LOCKED].width = 137;
			atlas.m_coordinates[(int)AtlasIndex0.SERVER_BG_LOCKED].height = 128;
			atlas.m_coordinates[(int)AtlasIndex0.SERVER_BG_SELECT].left = 1521;
			atlas.m_coordinates[(int)AtlasIndex0.SERVER_BG_SELECT].top = 983;
			atlas.m_coordinates[(int)AtlasIndex0.SERVER_BG_SELECT].width = 137;
			atlas.m_coordinates[(int)AtlasIndex0.SERVER_BG_SELECT].height = 128;
			atlas.m_coordinates[(int)AtlasIndex0.SERVER_BG_SAVED].left = 1243;
			atlas.m_coordinates[(int)AtlasIndex0.SERVER_BG_SAVED].top = 983;
			atlas.m_coordinates[(int)AtlasIndex0.SERVER_BG_SAVED].width = 137;
			atlas.m_coordinates[(int)AtlasIndex0.SERVER_BG_SAVED].height = 128;
			// HOLD_ESC and HOLD_TO_EXIT are the widest entries, at 851 by 144 pixels each.
			atlas.m_coordinates[(int)AtlasIndex0.HOLD_ESC].left = 1;
			atlas.m_coordinates[(int)AtlasIndex0.HOLD_ESC].top = 830;
			atlas.m_coordinates[(int)AtlasIndex0.HOLD_ESC].width = 851;
			atlas.m_coordinates[(int)AtlasIndex0.HOLD_ESC].height = 144;
			atlas.m_coordinates[(int)AtlasIndex0.HOLD_TO_EXIT].left = 854;
			atlas.m_coordinates[(int)AtlasIndex0.HOLD_TO_EXIT].top = 837;
			atlas.m_coordinates[(int)AtlasIndex0.HOLD_TO_EXIT].width = 851;
			atlas.m_coordinates[(int)AtlasIndex0.HOLD_TO_EXIT].height = 144;
			atlas.m_coordinates[(int)AtlasIndex0.VIRUS_HEAD].left = 603;
			atlas.m_coordinates[(int)AtlasIndex0.VIRUS_HEAD].top = 1;
			atlas.m_coordinates[(int)AtlasIndex0.VIRUS_HEAD].width = 345;
			atlas.m_coordinates[(int)AtlasIndex0.VIRUS_HEAD].height = 336;
			atlas.m_coordinates[(int)AtlasIndex0.CORE_HEAD].left = 1552;
			atlas.m_coordinates[(int)AtlasIndex0.CORE_HEAD].top = 1;
			atlas.m_coordinates[(int)AtlasIndex0.CORE_HEAD].width = 225;
			atlas.m_coordinates[(int)AtlasIndex0.CORE_HEAD].height = 216;
			atlas.m_coordinates[(int)AtlasIndex0.GRAVITY_CENTER].left = 1843;
			atlas.m_coordinates[(int)AtlasIndex0.GRAVITY_CENTER].top = 756;
			atlas.m_coordinates[(int)AtlasIndex0.GRAVITY_CENTER].width = 52;
			atlas.m_coordinates[(int)AtlasIndex0.GRAVITY_CENTER].height = 60;
			atlas.m_coordinates[(int)AtlasIndex0.BAR_512x32].left = 79;
			atlas.m_coordinates[(int)AtlasIndex0.BAR_512x32].top = 768;
			atlas.m_coordinates[(int)AtlasIndex0.BAR_512x32].width = 258;
			atlas.m_coordinates[(int)AtlasIndex0.BAR_512x32].height = 57;
		}
		
		/// <summary>
		/// Creates the atlas array and the font array and fills index 0 of each. The atlas gets its
		/// rectangles, then InitAtlasInfo, then a name per entry; the font gets its character data,
		/// then UVs against atlas 0. m_cur_atlas is not set here, only m_cur_font.
		/// </summary>
		public void InitAtlasUVs()
		{
			m_atlas = new GameAtlas[NUM_ATLASES];		
			for (int i = 0; i < NUM_ATLASES; i++)
				m_atlas[i] = new GameAtlas();

			// The rectangles are in place before InitAtlasInfo is called on the same atlas.
			InitAtlas0(m_atlas[0]);

			m_atlas[0].InitAtlasInfo();

			// Each name is the lowercase enum name for that index; for example, the
			// SWIPE_INDICATOR slot gets "swipe_indicator". The loop reads m_num_entries and
			// m_names only after InitAtlasInfo has run.
			for (int i = 0; i < m_atlas[0].m_num_entries; i++)
				m_atlas[0].m_names[i] = ((AtlasIndex0)i).ToString().ToLower();

			// now the font info 
			m_font = new FontInfo[NUM_FONTS];		
			for (int i = 0; i < NUM_FONTS; i++)
				m_font[i] = new FontInfo();

			// InitCharInfo0 fills the font's per-character data before InitTextUVs is called with
			// atlas 0 and the MINIMAP_CIRCLE index.
			InitCharInfo0(m_font[0]);
			m_font[0].InitTextUVs(m_atlas[0],(int)AtlasIndex0.MINIMAP_CIRCLE);
			// The DrawString methods read this font for every character.
			m_cur_font = m_font[0];
		}

		/// <summary>
		/// Points the shared buffers and the quad counter at one layer; every quad written
		/// afterwards goes into that layer until the next call. The atlas changes only when the
		/// layer's index is between 0 and m_atlas.Length - 1; with NUM_ATLASES at 1, only index 0
		/// selects an atlas, and any other index keeps the previous one.
		/// </summary>
		public void StartDrawing(UnityRenderLayer url)
		{
			if(url.m_atlas_index < m_atlas.Length && url.m_atlas_index > -1)
				m_cur_atlas = m_atlas[url.m_atlas_index];

			// Capacity in quads; each quad uses four entries in each of the vertex, UV and color
			// arrays.
			m_num_total_quads = url.MXnumQuads;
			m_quad_index = 0;
			m_z_offset = 500; 

			m_vertices = url.MXvertices;
			m_uvs = url.MXUVs;
			m_colors = url.MXcolors;

			// Kept so that EndDrawing knows which layer to report to.
			m_url_drawing = url;
		}

		/// <summary>
		/// Hands the number of quads written since StartDrawing to that layer; it needs a prior
		/// StartDrawing, because m_url_drawing is set only there.
		/// </summary>
		public void EndDrawing()
		{
			m_url_drawing.EndDrawing(m_quad_index);
		}

		BackgroundImages m_bg_image = BackgroundImages.NUM;		// NUM: no background chosen yet

		/// <summary>
		/// Called once a frame after Update. The BG layer gets the background image and the BASE
		/// layer the live elements from low to high sort value, so higher ones land on top. The
		/// selection list is emptied first; the elements refill it as they draw, for the next
		/// frame's FindMousePosition and ControllerMenu.
		/// </summary>
		public void Draw()
		{
			m_sl_num = 0;
			// Every layer is started and ended, so layers other than BG and BASE are closed with
			// zero quads from this method.
			for (int i = 0; i < url.Length; i++)
			{
				StartDrawing(url[i]);
				if (i == (int)UIRenderLayer.BG)
				{
					DrawBackground();
				}
				else if (i == (int)UIRenderLayer.BASE)
				{
					// Places run from 0 to m_num_elements - 1, and each place scans all 100 slots,
					// so 3 places take 300 checks. Two alive elements sharing a place both draw,
					// in slot order.
					for (int place = 0; place < m_num_elements; place++)
						for (int j = 0; j < MAX_ELEMENTS; j++)
							if (m_ui_element[j].m_alive && m_sorter[j] == place)
								m_ui_element[j].Draw();
				}
				EndDrawing();
			}
		}

		/// <summary>
		/// The image goes on the BG layer's material; its quad samples the whole texture.
		/// </summary>
		public void ShowBackground(BackgroundImages img)
		{
			// img indexes gm.m_ui_bg_texture directly, so it must be a valid texture index;
			// BackgroundImages.NUM, which marks no image, is not one to pass here.
			Texture tex = gm.m_ui_bg_texture[(int)img];
			url[(int)UIRenderLayer.BG].GetComponent<Renderer>().material.mainTexture = tex;
			// For example, a 1920 by 1080 texture gives 1.778. Setting the image also cancels any
			// fade in progress, so the image draws fully opaque on the next frame.
			bg_ratio = (float)tex.width / (float)tex.height;
			m_bg_image = img;
			m_bg_fade = false;
			ui_bg_fade = 0f;
		}

		// The background fades out over half a second of UI time
		public void HideBackground()
		{
			// m_bg_image is kept, so DrawBackground keeps the image selected while it fades; only
			// ShowBackground resets ui_bg_fade to 0 and brings it back.
			m_bg_fade = true;
		}

		// One quad covering the whole view at the image's aspect ratio (cropped, never stretched)
		void DrawBackground()
		{
			// The fade advances before the early return, so it keeps running on frames with no
			// free quad. Adding FRAMETIME_UI × 2 per draw, ui_bg_fade reaches 1 once the frame
			// times sum to 0.5.
			if (m_bg_fade)
				ui_bg_fade = Mathf.Min(1f, ui_bg_fade + RUtility.FRAMETIME_UI * 2f);
			m_bg_alpha = 1f - ui_bg_fade;
			// Skips the quad when no image was chosen, when it is fully faded, or when the layer
			// has no free quad.
			if (m_bg_image == BackgroundImages.NUM || m_bg_alpha <= 0f || m_quad_index >= m_num_total_quads)
				return;

			// h and w are half-sizes around SCREEN_CENTER, in UI units where the view extends
			// TOP_OFFSET (360) above center; view_w is the view's half-width for the current
			// window shape.
			float h = TOP_OFFSET;
			float w = h * bg_ratio;
			float view_w = TOP_OFFSET * Screen.width / Screen.height;
			// Example: a 16:9 image (w = 640) on a 2560 by 1080 window gives view_w ≈ 853.3, so w
			// becomes 853.3 and h becomes 480, and the top and bottom extend past the view. On a
			// 1024 by 768 window view_w is 480, so w stays 640 and the sides extend past it
			// instead.
			if (w < view_w)
			{
				w = view_w;
				h = w / bg_ratio;
			}

			Color c = m_col_white;
			c.a = m_bg_alpha;
			// Vertices go bottom-left, top-left, top-right, bottom-right, and the string methods
			// use the same order.
			int bi = m_quad_index * 4;
			m_vertices[bi + 0] = new Vector3(SCREEN_CENTER.x - w, -SCREEN_CENTER.y - h, m_z_offset);
			m_vertices[bi + 1] = new Vector3(SCREEN_CENTER.x - w, -SCREEN_CENTER.y + h, m_z_offset);
			m_vertices[bi + 2] = new Vector3(SCREEN_CENTER.x + w, -SCREEN_CENTER.y + h, m_z_offset);
			m_vertices[bi + 3] = new Vector3(SCREEN_CENTER.x + w, -SCREEN_CENTER.y - h, m_z_offset);
			m_colors[bi + 0] = m_colors[bi + 1] = m_colors[bi + 2] = m_colors[bi + 3] = c;
			// The UVs span the whole texture from 0 to 1, with each corner matched to its vertex.
			m_uvs[bi + 0] = new Vector2(0f, 0f);
			m_uvs[bi + 1] = new Vector2(0f, 1f);
			m_uvs[bi + 2] = new Vector2(1f, 1f);
			m_uvs[bi + 3] = new Vector2(1f, 0f);
			m_quad_index++;
		}


		// ---------------------------------------- non-rotated text stuff

		public void DrawStringAlignLeft(string s, Vector2 position, float scale, Color c)
		{
			int ch = 0;

			position.y -= STRING_OFFSETY * scale;
			position.x += STRING_OFFSETX * scale;

			for (int i = 0; i < s.Length; i++)
			{
				ch = s[i];
				if (s[i] != ' ' && m_quad_index < m_num_total_quads)
				{
					int a = m_quad_index * 4;

					// Glyph box x: left = pen x + offset.x × scale, and right = left + width ×
					// scale. For example, at scale 2 with offset.x 1, width 10 and pen x 100, the
					// box spans 102 to 122.
					m_vertices[a + 0].x = position.x + m_cur_font.text_offset[ch].x * scale;
					m_vertices[a + 1].x = position.x + m_cur_font.text_offset[ch].x * scale;
					m_vertices[a + 2].x = position.x + m_cur_font.text_offset[ch].x * scale + m_cur_font.text_width_height[ch].x * scale;
					m_vertices[a + 3].x = position.x + m_cur_font.text_offset[ch].x * scale + m_cur_font.text_width_height[ch].x * scale;

					// Glyph box y: top = -(pen y + offset.y × scale), and bottom = top - height ×
					// scale.
					m_vertices[a + 0].y = -(position.y + m_cur_font.text_offset[ch].y * scale) - m_cur_font.text_width_height[ch].y * scale;
					m_vertices[a + 1].y = -(position.y + m_cur_font.text_offset[ch].y * scale);
					m_vertices[a + 2].y = -(position.y + m_cur_font.text_offset[ch].y * scale);
					m_vertices[a + 3].y = -(position.y + m_cur_font.text_offset[ch].y * scale) - m_cur_font.text_width_height[ch].y * scale;
					m_vertices[a + 0].z = m_vertices[a + 1].z = m_vertices[a + 2].z = m_vertices[a + 3].z = m_z_offset;
					m_colors[a + 0] = m_colors[a + 1] = m_colors[a + 2] = m_colors[a + 3] = c;
						// UV corners follow the vertex order: left_top.x on the left pair (0 and
						// 1), right_bottom.x on the right pair, left_top.y on the top pair (1 and
						// 2), and right_bottom.y on the bottom pair (0 and 3).
						m_uvs[a + 0].x = m_cur_font.text_left_top[ch].x;
						m_uvs[a + 1].x = m_cur_font.text_left_top[ch].x;
						m_uvs[a + 2].x = m_cur_font.text_right_bottom[ch].x;
						m_uvs[a + 3].x = m_cur_font.text_right_bottom[ch].x;
						m_uvs[a + 2].y = m_cur_font.text_left_top[ch].y;
						m_uvs[a + 3].y = m_cur_font.text_right_bottom[ch].y;
						m_uvs[a + 0].y = m_cur_font.text_right_bottom[ch].y;
						m_uvs[a + 1].y = m_cur_font.text_left_top[ch].y;

					m_quad_index++;
				}

				// The advance applies to every character, drawn or not.
				position.x += m_cur_font.text_advance[ch] * scale;
			}
		}


		/// <summary>
		/// Writes the same quads as DrawStringAlignLeft, but the pen first moves left by the whole
		/// string's advance, spaces included, so the text ends at position.x plus STRING_OFFSETX ×
		/// scale. For example, at scale 1 with advances 20 and 18, the pen starts 38 units left of
		/// that point.
		/// </summary>
		public void DrawStringAlignRight(string s, Vector2 position, float scale, Color c)
		{
			int ch = 0;

			position.y -= STRING_OFFSETY * scale;
			position.x += STRING_OFFSETX * scale;

			for (int i = 0; i < s.Length; i++)
			{
				ch = s[i];
				position.x -= (m_cur_font.text_advance[ch]) * scale;
			}
		
			// After the shift, this pass places glyphs exactly as the left-aligned loop does.
			for (int i = 0; i < s.Length; i++)
			{
				ch = s[i];

				if (s[i] != ' ' && m_quad_index < m_num_total_quads)
				{
					int a = m_quad_index * 4;

					m_vertices[a + 0].x = position.x + m_cur_font.text_offset[ch].x * scale;
					m_vertices[a + 1].x = position.x + m_cur_font.text_offset[ch].x * scale;
					m_vertices[a + 2].x = position.x + m_cur_font.text_offset[ch].x * scale + m_cur_font.text_width_height[ch].x * scale;
					m_vertices[a + 3].x = position.x + m_cur_font.text_offset[ch].x * scale + m_cur_font.text_width_height[ch].x * scale;

					m_vertices[a + 0].y = -(position.y + m_cur_font.text_offset[ch].y * scale) - m_cur_font.text_width_height[ch].y * scale;
					m_vertices[a + 1].y = -(position.y + m_cur_font.text_offset[ch].y * scale);
					m_vertices[a + 2].y = -(position.y + m_cur_font.text_offset[ch].y * scale);
					m_vertices[a + 3].y = -(position.y + m_cur_font.text_offset[ch].y * scale) - m_cur_font.text_width_height[ch].y * scale;
					m_vertices[a + 0].z = m_vertices[a + 1].z = m_vertices[a + 2].z = m_vertices[a + 3].z = m_z_offset;
					m_colors[a + 0] = m_colors[a + 1] = m_colors[a + 2] = m_colors[a + 3] = c;
						m_uvs[a + 0].x = m_cur_font.text_left_top[ch].x;
						m_uvs[a + 1].x = m_cur_font.text_left_top[ch].x;
						m_uvs[a + 2].x = m_cur_font.text_right_bottom[ch].x;
						m_uvs[a + 3].x = m_cur_font.text_right_bottom[ch].x;
						m_uvs[a + 2].y = m_cur_font.text_left_top[ch].y;
						m_uvs[a + 3].y = m_cur_font.text_right_bottom[ch].y;
						m_uvs[a + 0].y = m_cur_font.text_right_bottom[ch].y;
						m_uvs[a + 1].y = m_cur_font.text_left_top[ch].y;

					m_quad_index++;
				}

				position.x += m_cur_font.text_advance[ch] * scale;
			}
		}


		/// <summary>
		/// Writes the same quads as DrawStringAlignLeft, but the pen first moves left by half the
		/// string's total advance, spaces included, so the text is centered on position.x plus
		/// STRING_OFFSETX × scale. For example, advances 20 and 18 at scale 2 total 76, so the pen
		/// starts 38 units left.
		/// </summary>
		public void DrawStringAlignCenter(string s, Vector2 position, float scale, Color c)
		{
			int ch = 0;

			position.y -= STRING_OFFSETY * scale;
			position.x += STRING_OFFSETX * scale;

			for (int i = 0; i < s.Length; i++)
			{
				ch = s[i];
				// Halving each character's advance in turn adds up to half the total, so a
				// trailing space also shifts the centered text.
				position.x -= (m_cur_font.text_advance[ch]) * scale * 0.5f;
			}
		
			// After the shift, this pass places glyphs exactly as the left-aligned loop does.
			for (int i = 0; i < s.Length; i++)
			{
				ch = s[i];

				if (s[i] != ' ' && m_quad_index < m_num_total_quads)
				{
					int a = m_quad_index * 4;

					m_vertices[a + 0].x = position.x + m_cur_font.text_offset[ch].x * scale;
					m_vertices[a + 1].x = position.x + m_cur_font.text_offset[ch].x * scale;
					m_vertices[a + 2].x = position.x + m_cur_font.text_offset[ch].x * scale + m_cur_font.text_width_height[ch].x * scale;
					m_vertices[a + 3].x = position.x + m_cur_font.text_offset[ch].x * scale + m_cur_font.text_width_height[ch].x * scale;

					m_vertices[a + 0].y = -(position.y + m_cur_font.text_offset[ch].y * scale) - m_cur_font.text_width_height[ch].y * scale;
					m_vertices[a + 1].y = -(position.y + m_cur_font.text_offset[ch].y * scale);
					m_vertices[a + 2].y = -(position.y + m_cur_font.text_offset[ch].y * scale);
					m_vertices[a + 3].y = -(position.y + m_cur_font.text_offset[ch].y * scale) - m_cur_font.text_width_height[ch].y * scale;
					m_vertices[a + 0].z = m_vertices[a + 1].z = m_vertices[a + 2].z = m_vertices[a + 3].z = m_z_offset;
					m_colors[a + 0] = m_colors[a + 1] = m_colors[a + 2] = m_colors[a + 3] = c;
						m_uvs[a + 0].x = m_cur_font.text_left_top[ch].x;
						m_uvs[a + 1].x = m_cur_font.text_left_top[ch].x;
						m_uvs[a + 2].x = m_cur_font.text_right_bottom[ch].x;
						m_uvs[a + 3].x = m_cur_font.text_right_bottom[ch].x;
						m_uvs[a + 2].y = m_cur_font.text_left_top[ch].y;
						m_uvs[a + 3].y = m_cur_font.text_right_bottom[ch].y;
						m_uvs[a + 0].y = m_cur_font.text_right_bottom[ch].y;
						m_uvs[a + 1].y = m_cur_font.text_left_top[ch].y;

					m_quad_index++;
				}

				position.x += m_cur_font.text_advance[ch] * scale;
			}
		}
	}
}
