/*
 * Fills one font's glyph table with fixed metrics, sizes the UI area from the screen's aspect
 * ratio, and runs the per-frame work for a fixed pool of UI elements: update the live ones, then
 * order them for drawing. It also decides which menu item is selected. The mouse, controller
 * directions and the select and back buttons all write the shared m_menu_selection.
 * m_menu_use_mouse records which device last took control: it is set when the mouse moves and
 * cleared when a menu direction is pressed. The selection list is refilled while elements draw, so
 * both the mouse lookup and controller navigation search the items drawn on the previous frame.
 * Update calls FindMousePosition before updating and sorting elements, and InitSelectionList must
 * have run before any of this.
 */
using UnityEngine;
using Rewired;

namespace Overload
{
public partial class UIManager
{
	//=========================================================================
	// This is the one origional font I intended to support
	//=========================================================================
	public void InitCharInfo0(FontInfo font_info)
	{
		// Set default values
		font_info.char_res_w = 600;
		font_info.char_res_h = 600;
		font_info.char_height = 132;
		font_info.char_base = 114;

		// Every entry is zeroed first so that codes given no metrics below have zero size and zero
		// advance. The entries skipped below are 35, 36, 38, 64, 123, everything under 32 and
		// everything above 124; NUM_CHARS must exceed 124 for the last assignment to stay in
		// range.
		for (int i=0; i<FontInfo.NUM_CHARS; i++)
		{
			font_info.char_infos[i].x = 0;
			font_info.char_infos[i].y = 0;
			font_info.char_infos[i].width = 0;
			font_info.char_infos[i].height = 0;
			font_info.char_infos[i].xoffset = 0;
			font_info.char_infos[i].yoffset = 0;
			font_info.char_infos[i].xadvance = 0;
		}

		// Each block gives one entry its source rectangle (x, y, width, height) plus the offsets
		// and advance used to place it. A few offsets are negative, such as xoffset -2 here and -5
		// for entry 106, so those glyphs start left of where the advance of the previous glyph
		// left off.
		font_info.char_infos[32].x = 590;
		font_info.char_infos[32].y = 0;
		font_info.char_infos[32].width = 5;
		font_info.char_infos[32].height = 3;
		font_info.char_infos[32].xoffset = -2;
		font_info.char_infos[32].yoffset = 130;
		font_info.char_infos[32].xadvance = 26;

		font_info.char_infos[33].x = 582;
		font_info.char_infos[33].y = 82;
		font_info.char_infos[33].width = 16;
		font_info.char_infos[33].height = 80;
		font_info.char_infos[33].xoffset = 8;
		font_info.char_infos[33].yoffset = 35;
		font_info.char_infos[33].xadvance = 32;

		font_info.char_infos[34].x = 513;
		font_info.char_infos[34].y = 472;
		font_info.char_infos[34].width = 34;
		font_info.char_infos[34].height = 30;
		font_info.char_infos[34].xoffset = 5;
		font_info.char_infos[34].yoffset = 35;
		font_info.char_infos[34].xadvance = 45;

		font_info.char_infos[37].x = 0;
		font_info.char_infos[37].y = 187;
		font_info.char_infos[37].width = 62;
		font_info.char_infos[37].height = 80;
		font_info.char_infos[37].xoffset = 4;
		font_info.char_infos[37].yoffset = 35;
		font_info.char_infos[37].xadvance = 69;

		font_info.char_infos[39].x = 567;
		font_info.char_infos[39].y = 472;
		font_info.char_infos[39].width = 16;
		font_info.char_infos[39].height = 30;
		font_info.char_infos[39].xoffset = 5;
		font_info.char_infos[39].yoffset = 35;
		font_info.char_infos[39].xadvance = 26;

		font_info.char_infos[40].x = 122;
		font_info.char_infos[40].y = 0;
		font_info.char_infos[40].width = 25;
		font_info.char_infos[40].height = 99;
		font_info.char_infos[40].xoffset = 9;
		font_info.char_infos[40].yoffset = 28;
		font_info.char_infos[40].xadvance = 40;

		font_info.char_infos[41].x = 14;
		font_info.char_infos[41].y = 0;
		font_info.char_infos[41].width = 26;
		font_info.char_infos[41].height = 99;
		font_info.char_infos[41].xoffset = 5;
		font_info.char_infos[41].yoffset = 28;
		font_info.char_infos[41].xadvance = 40;

		font_info.char_infos[42].x = 372;
		font_info.char_infos[42].y = 483;
		font_info.char_infos[42].width = 43;
		font_info.char_infos[42].height = 41;
		font_info.char_infos[42].xoffset = 1;
		font_info.char_infos[42].yoffset = 35;
		font_info.char_infos[42].xadvance = 45;

		font_info.char_infos[43].x = 325;
		font_info.char_infos[43].y = 487;
		font_info.char_infos[43].width = 46;
		font_info.char_infos[43].height = 44;
		font_info.char_infos[43].xoffset = 5;
		font_info.char_infos[43].yoffset = 51;
		font_info.char_infos[43].xadvance = 56;

		font_info.char_infos[44].x = 548;
		font_info.char_infos[44].y = 472;
		font_info.char_infos[44].width = 18;
		font_info.char_infos[44].height = 30;
		font_info.char_infos[44].xoffset = 3;
		font_info.char_infos[44].yoffset = 99;
		font_info.char_infos[44].xadvance = 26;

		font_info.char_infos[45].x = 44;
		font_info.char_infos[45].y = 574;
		font_info.char_infos[45].width = 37;
		font_info.char_infos[45].height = 13;
		font_info.char_infos[45].xoffset = 5;
		font_info.char_infos[45].yoffset = 71;
		font_info.char_infos[45].xadvance = 47;

		font_info.char_infos[46].x = 27;
		font_info.char_infos[46].y = 574;
		font_info.char_infos[46].width = 16;
		font_info.char_infos[46].height = 16;
		font_info.char_infos[46].xoffset = 5;
		font_info.char_infos[46].yoffset = 99;
		font_info.char_infos[46].xadvance = 26;

		font_info.char_infos[47].x = 148;
		font_info.char_infos[47].y = 0;
		font_info.char_infos[47].width = 52;
		font_info.char_infos[47].height = 95;
		font_info.char_infos[47].xoffset = 1;
		font_info.char_infos[47].yoffset = 28;
		font_info.char_infos[47].xadvance = 53;

		font_info.char_infos[48].x = 408;
		font_info.char_infos[48].y = 247;
		font_info.char_infos[48].width = 57;
		font_info.char_infos[48].height = 80;
		font_info.char_infos[48].xoffset = 7;
		font_info.char_infos[48].yoffset = 35;
		font_info.char_infos[48].xadvance = 70;

		font_info.char_infos[49].x = 0;
		font_info.char_infos[49].y = 430;
		font_info.char_infos[49].width = 29;
		font_info.char_infos[49].height = 80;
		font_info.char_infos[49].xoffset = 4;
		font_info.char_infos[49].yoffset = 35;
		font_info.char_infos[49].xadvance = 42;

		font_info.char_infos[50].x = 225;
		font_info.char_infos[50].y = 343;
		font_info.char_infos[50].width = 55;
		font_info.char_infos[50].height = 80;
		font_info.char_infos[50].xoffset = 6;
		font_info.char_infos[50].yoffset = 35;
		font_info.char_infos[50].xadvance = 66;

		font_info.char_infos[51].x = 523;
		font_info.char_infos[51].y = 246;
		font_info.char_infos[51].width = 56;
		font_info.char_infos[51].height = 80;
		font_info.char_infos[51].xoffset = 5;
		font_info.char_infos[51].yoffset = 35;
		font_info.char_infos[51].xadvance = 66;

		font_info.char_infos[52].x = 451;
		font_info.char_infos[52].y = 84;
		font_info.char_infos[52].width = 65;
		font_info.char_infos[52].height = 80;
		font_info.char_infos[52].xoffset = 2;
		font_info.char_infos[52].yoffset = 35;
		font_info.char_infos[52].xadvance = 69;

		font_info.char_infos[53].x = 169;
		font_info.char_infos[53].y = 349;
		font_info.char_infos[53].width = 55;
		font_info.char_infos[53].height = 80;
		font_info.char_infos[53].xoffset = 6;
		font_info.char_infos[53].yoffset = 35;
		font_info.char_infos[53].xadvance = 67;

		font_info.char_infos[54].x = 113;
		font_info.char_infos[54].y = 349;
		font_info.char_infos[54].width = 55;
		font_info.char_infos[54].height = 80;
		font_info.char_infos[54].xoffset = 7;
		font_info.char_infos[54].yoffset = 35;
		font_info.char_infos[54].xadvance = 68;

		font_info.char_infos[55].x = 176;
		font_info.char_infos[55].y = 262;
		font_info.char_infos[55].width = 57;
		font_info.char_infos[55].height = 80;
		font_info.char_infos[55].xoffset = 2;
		font_info.char_infos[55].yoffset = 35;
		font_info.char_infos[55].xadvance = 61;

		font_info.char_infos[56].x = 0;
		font_info.char_infos[56].y = 268;
		font_info.char_infos[56].width = 58;
		font_info.char_infos[56].height = 80;
		font_info.char_infos[56].xoffset = 5;
		font_info.char_infos[56].yoffset = 35;
		font_info.char_infos[56].xadvance = 68;

		font_info.char_infos[57].x = 57;
		font_info.char_infos[57].y = 349;
		font_info.char_infos[57].width = 55;
		font_info.char_infos[57].height = 80;
		font_info.char_infos[57].xoffset = 6;
		font_info.char_infos[57].yoffset = 35;
		font_info.char_infos[57].xadvance = 68;

		font_info.char_infos[58].x = 571;
		font_info.char_infos[58].y = 408;
		font_info.char_infos[58].width = 16;
		font_info.char_infos[58].height = 62;
		font_info.char_infos[58].xoffset = 5;
		font_info.char_infos[58].yoffset = 53;
		font_info.char_infos[58].xadvance = 26;

		font_info.char_infos[59].x = 67;
		font_info.char_infos[59].y = 430;
		font_info.char_infos[59].width = 18;
		font_info.char_infos[59].height = 76;
		font_info.char_infos[59].xoffset = 3;
		font_info.char_infos[59].yoffset = 53;
		font_info.char_infos[59].xadvance = 26;

		font_info.char_infos[60].x = 151;
		font_info.char_infos[60].y = 494;
		font_info.char_infos[60].width = 45;
		font_info.char_infos[60].height = 62;
		font_info.char_infos[60].xoffset = 5;
		font_info.char_infos[60].yoffset = 44;
		font_info.char_infos[60].xadvance = 56;

		font_info.char_infos[61].x = 466;
		font_info.char_infos[61].y = 483;
		font_info.char_infos[61].width = 46;
		font_info.char_infos[61].height = 33;
		font_info.char_infos[61].xoffset = 5;
		font_info.char_infos[61].yoffset = 57;
		font_info.char_infos[61].xadvance = 56;

		font_info.char_infos[62].x = 197;
		font_info.char_infos[62].y = 494;
		font_info.char_infos[62].width = 45;
		font_info.char_infos[62].height = 62;
		font_info.char_infos[62].xoffset = 6;
		font_info.char_infos[62].yoffset = 44;
		font_info.char_infos[62].xadvance = 56;

		font_info.char_infos[63].x = 292;
		font_info.char_infos[63].y = 258;
		font_info.char_infos[63].width = 57;
		font_info.char_infos[63].height = 80;
		font_info.char_infos[63].xoffset = 1;
		font_info.char_infos[63].yoffset = 35;
		font_info.char_infos[63].xadvance = 61;

		font_info.char_infos[65].x = 177;
		font_info.char_infos[65].y = 96;
		font_info.char_infos[65].width = 70;
		font_info.char_infos[65].height = 80;
		font_info.char_infos[65].xoffset = 1;
		font_info.char_infos[65].yoffset = 35;
		font_info.char_infos[65].xadvance = 73;

		font_info.char_infos[66].x = 487;
		font_info.char_infos[66].y = 165;
		font_info.char_infos[66].width = 58;
		font_info.char_infos[66].height = 80;
		font_info.char_infos[66].xoffset = 8;
		font_info.char_infos[66].yoffset = 35;
		font_info.char_infos[66].xadvance = 71;

		font_info.char_infos[67].x = 234;
		font_info.char_infos[67].y = 258;
		font_info.char_infos[67].width = 57;
		font_info.char_infos[67].height = 80;
		font_info.char_infos[67].xoffset = 7;
		font_info.char_infos[67].yoffset = 35;
		font_info.char_infos[67].xadvance = 69;

		font_info.char_infos[68].x = 59;
		font_info.char_infos[68].y = 268;
		font_info.char_infos[68].width = 58;
		font_info.char_infos[68].height = 80;
		font_info.char_infos[68].xoffset = 8;
		font_info.char_infos[68].yoffset = 35;
		font_info.char_infos[68].xadvance = 73;

		font_info.char_infos[69].x = 546;
		font_info.char_infos[69].y = 165;
		font_info.char_infos[69].width = 53;
		font_info.char_infos[69].height = 80;
		font_info.char_infos[69].xoffset = 8;
		font_info.char_infos[69].yoffset = 35;
		font_info.char_infos[69].xadvance = 65;

		font_info.char_infos[70].x = 335;
		font_info.char_infos[70].y = 339;
		font_info.char_infos[70].width = 53;
		font_info.char_infos[70].height = 80;
		font_info.char_infos[70].xoffset = 8;
		font_info.char_infos[70].yoffset = 35;
		font_info.char_infos[70].xadvance = 64;

		font_info.char_infos[71].x = 428;
		font_info.char_infos[71].y = 166;
		font_info.char_infos[71].width = 58;
		font_info.char_infos[71].height = 80;
		font_info.char_infos[71].xoffset = 7;
		font_info.char_infos[71].yoffset = 35;
		font_info.char_infos[71].xadvance = 71;

		font_info.char_infos[72].x = 187;
		font_info.char_infos[72].y = 177;
		font_info.char_infos[72].width = 60;
		font_info.char_infos[72].height = 80;
		font_info.char_infos[72].xoffset = 8;
		font_info.char_infos[72].yoffset = 35;
		font_info.char_infos[72].xadvance = 76;

		font_info.char_infos[73].x = 580;
		font_info.char_infos[73].y = 246;
		font_info.char_infos[73].width = 14;
		font_info.char_infos[73].height = 80;
		font_info.char_infos[73].xoffset = 8;
		font_info.char_infos[73].yoffset = 35;
		font_info.char_infos[73].xadvance = 30;

		font_info.char_infos[74].x = 281;
		font_info.char_infos[74].y = 339;
		font_info.char_infos[74].width = 53;
		font_info.char_infos[74].height = 80;
		font_info.char_infos[74].xoffset = 2;
		font_info.char_infos[74].yoffset = 35;
		font_info.char_infos[74].xadvance = 63;

		font_info.char_infos[75].x = 517;
		font_info.char_infos[75].y = 84;
		font_info.char_infos[75].width = 64;
		font_info.char_infos[75].height = 80;
		font_info.char_infos[75].xoffset = 8;
		font_info.char_infos[75].yoffset = 35;
		font_info.char_infos[75].xadvance = 71;

		font_info.char_infos[76].x = 547;
		font_info.char_infos[76].y = 327;
		font_info.char_infos[76].width = 50;
		font_info.char_infos[76].height = 80;
		font_info.char_infos[76].xoffset = 8;
		font_info.char_infos[76].yoffset = 35;
		font_info.char_infos[76].xadvance = 61;

		font_info.char_infos[77].x = 100;
		font_info.char_infos[77].y = 100;
		font_info.char_infos[77].width = 76;
		font_info.char_infos[77].height = 80;
		font_info.char_infos[77].xoffset = 8;
		font_info.char_infos[77].yoffset = 35;
		font_info.char_infos[77].xadvance = 93;

		font_info.char_infos[78].x = 63;
		font_info.char_infos[78].y = 187;
		font_info.char_infos[78].width = 62;
		font_info.char_infos[78].height = 80;
		font_info.char_infos[78].xoffset = 8;
		font_info.char_infos[78].yoffset = 35;
		font_info.char_infos[78].xadvance = 78;

		font_info.char_infos[79].x = 248;
		font_info.char_infos[79].y = 177;
		font_info.char_infos[79].width = 59;
		font_info.char_infos[79].height = 80;
		font_info.char_infos[79].xoffset = 7;
		font_info.char_infos[79].yoffset = 35;
		font_info.char_infos[79].xadvance = 72;

		font_info.char_infos[80].x = 118;
		font_info.char_infos[80].y = 268;
		font_info.char_infos[80].width = 57;
		font_info.char_infos[80].height = 80;
		font_info.char_infos[80].xoffset = 8;
		font_info.char_infos[80].yoffset = 35;
		font_info.char_infos[80].xadvance = 69;

		font_info.char_infos[81].x = 254;
		font_info.char_infos[81].y = 0;
		font_info.char_infos[81].width = 59;
		font_info.char_infos[81].height = 94;
		font_info.char_infos[81].xoffset = 7;
		font_info.char_infos[81].yoffset = 35;
		font_info.char_infos[81].xadvance = 72;

		font_info.char_infos[82].x = 126;
		font_info.char_infos[82].y = 181;
		font_info.char_infos[82].width = 60;
		font_info.char_infos[82].height = 80;
		font_info.char_infos[82].xoffset = 8;
		font_info.char_infos[82].yoffset = 35;
		font_info.char_infos[82].xadvance = 72;

		font_info.char_infos[83].x = 350;
		font_info.char_infos[83].y = 258;
		font_info.char_infos[83].width = 57;
		font_info.char_infos[83].height = 80;
		font_info.char_infos[83].xoffset = 6;
		font_info.char_infos[83].yoffset = 35;
		font_info.char_infos[83].xadvance = 69;

		font_info.char_infos[84].x = 308;
		font_info.char_infos[84].y = 177;
		font_info.char_infos[84].width = 59;
		font_info.char_infos[84].height = 80;
		font_info.char_infos[84].xoffset = 2;
		font_info.char_infos[84].yoffset = 35;
		font_info.char_infos[84].xadvance = 63;

		font_info.char_infos[85].x = 368;
		font_info.char_infos[85].y = 166;
		font_info.char_infos[85].width = 59;
		font_info.char_infos[85].height = 80;
		font_info.char_infos[85].xoffset = 7;
		font_info.char_infos[85].yoffset = 35;
		font_info.char_infos[85].xadvance = 73;

		font_info.char_infos[86].x = 248;
		font_info.char_infos[86].y = 96;
		font_info.char_infos[86].width = 67;
		font_info.char_infos[86].height = 80;
		font_info.char_infos[86].xoffset = 1;
		font_info.char_infos[86].yoffset = 35;
		font_info.char_infos[86].xadvance = 69;

		font_info.char_infos[87].x = 0;
		font_info.char_infos[87].y = 106;
		font_info.char_infos[87].width = 99;
		font_info.char_infos[87].height = 80;
		font_info.char_infos[87].xoffset = 1;
		font_info.char_infos[87].yoffset = 35;
		font_info.char_infos[87].xadvance = 101;

		font_info.char_infos[88].x = 384;
		font_info.char_infos[88].y = 85;
		font_info.char_infos[88].width = 66;
		font_info.char_infos[88].height = 80;
		font_info.char_infos[88].xoffset = 1;
		font_info.char_infos[88].yoffset = 35;
		font_info.char_infos[88].xadvance = 68;

		font_info.char_infos[89].x = 316;
		font_info.char_infos[89].y = 85;
		font_info.char_infos[89].width = 67;
		font_info.char_infos[89].height = 80;
		font_info.char_infos[89].xoffset = 0;
		font_info.char_infos[89].yoffset = 35;
		font_info.char_infos[89].xadvance = 67;

		font_info.char_infos[90].x = 466;
		font_info.char_infos[90].y = 247;
		font_info.char_infos[90].width = 56;
		font_info.char_infos[90].height = 80;
		font_info.char_infos[90].xoffset = 5;
		font_info.char_infos[90].yoffset = 35;
		font_info.char_infos[90].xadvance = 66;

		font_info.char_infos[91].x = 68;
		font_info.char_infos[91].y = 0;
		font_info.char_infos[91].width = 26;
		font_info.char_infos[91].height = 99;
		font_info.char_infos[91].xoffset = 9;
		font_info.char_infos[91].yoffset = 28;
		font_info.char_infos[91].xadvance = 40;

		font_info.char_infos[92].x = 201;
		font_info.char_infos[92].y = 0;
		font_info.char_infos[92].width = 52;
		font_info.char_infos[92].height = 95;
		font_info.char_infos[92].xoffset = 1;
		font_info.char_infos[92].yoffset = 28;
		font_info.char_infos[92].xadvance = 53;

		font_info.char_infos[93].x = 41;
		font_info.char_infos[93].y = 0;
		font_info.char_infos[93].width = 26;
		font_info.char_infos[93].height = 99;
		font_info.char_infos[93].xoffset = 5;
		font_info.char_infos[93].yoffset = 28;
		font_info.char_infos[93].xadvance = 40;

		font_info.char_infos[94].x = 416;
		font_info.char_infos[94].y = 483;
		font_info.char_infos[94].width = 49;
		font_info.char_infos[94].height = 40;
		font_info.char_infos[94].xoffset = 7;
		font_info.char_infos[94].yoffset = 35;
		font_info.char_infos[94].xadvance = 63;

		font_info.char_infos[95].x = 82;
		font_info.char_infos[95].y = 570;
		font_info.char_infos[95].width = 64;
		font_info.char_infos[95].height = 12;
		font_info.char_infos[95].xoffset = -1;
		font_info.char_infos[95].yoffset = 117;
		font_info.char_infos[95].xadvance = 62;

		font_info.char_infos[96].x = 0;
		font_info.char_infos[96].y = 574;
		font_info.char_infos[96].width = 26;
		font_info.char_infos[96].height = 19;
		font_info.char_infos[96].xoffset = 17;
		font_info.char_infos[96].yoffset = 12;
		font_info.char_infos[96].xadvance = 59;

		font_info.char_infos[97].x = 169;
		font_info.char_infos[97].y = 430;
		font_info.char_infos[97].width = 50;
		font_info.char_infos[97].height = 63;
		font_info.char_infos[97].xoffset = 4;
		font_info.char_infos[97].yoffset = 53;
		font_info.char_infos[97].xadvance = 60;

		font_info.char_infos[98].x = 367;
		font_info.char_infos[98].y = 0;
		font_info.char_infos[98].width = 51;
		font_info.char_infos[98].height = 84;
		font_info.char_infos[98].xoffset = 7;
		font_info.char_infos[98].yoffset = 32;
		font_info.char_infos[98].xadvance = 63;

		font_info.char_infos[99].x = 101;
		font_info.char_infos[99].y = 494;
		font_info.char_infos[99].width = 49;
		font_info.char_infos[99].height = 62;
		font_info.char_infos[99].xoffset = 5;
		font_info.char_infos[99].yoffset = 53;
		font_info.char_infos[99].xadvance = 58;

		font_info.char_infos[100].x = 314;
		font_info.char_infos[100].y = 0;
		font_info.char_infos[100].width = 52;
		font_info.char_infos[100].height = 84;
		font_info.char_infos[100].xoffset = 5;
		font_info.char_infos[100].yoffset = 32;
		font_info.char_infos[100].xadvance = 63;

		font_info.char_infos[101].x = 520;
		font_info.char_infos[101].y = 409;
		font_info.char_infos[101].width = 50;
		font_info.char_infos[101].height = 62;
		font_info.char_infos[101].xoffset = 5;
		font_info.char_infos[101].yoffset = 53;
		font_info.char_infos[101].xadvance = 60;

		font_info.char_infos[102].x = 522;
		font_info.char_infos[102].y = 0;
		font_info.char_infos[102].width = 38;
		font_info.char_infos[102].height = 83;
		font_info.char_infos[102].xoffset = 2;
		font_info.char_infos[102].yoffset = 32;
		font_info.char_infos[102].xadvance = 41;

		font_info.char_infos[103].x = 389;
		font_info.char_infos[103].y = 339;
		font_info.char_infos[103].width = 52;
		font_info.char_infos[103].height = 80;
		font_info.char_infos[103].xoffset = 5;
		font_info.char_infos[103].yoffset = 53;
		font_info.char_infos[103].xadvance = 63;

		font_info.char_infos[104].x = 471;
		font_info.char_infos[104].y = 0;
		font_info.char_infos[104].width = 50;
		font_info.char_infos[104].height = 83;
		font_info.char_infos[104].xoffset = 7;
		font_info.char_infos[104].yoffset = 32;
		font_info.char_infos[104].xadvance = 62;

		font_info.char_infos[105].x = 575;
		font_info.char_infos[105].y = 0;
		font_info.char_infos[105].width = 14;
		font_info.char_infos[105].height = 81;
		font_info.char_infos[105].xoffset = 7;
		font_info.char_infos[105].yoffset = 34;
		font_info.char_infos[105].xadvance = 27;

		font_info.char_infos[106].x = 95;
		font_info.char_infos[106].y = 0;
		font_info.char_infos[106].width = 26;
		font_info.char_infos[106].height = 99;
		font_info.char_infos[106].xoffset = -5;
		font_info.char_infos[106].yoffset = 34;
		font_info.char_infos[106].xadvance = 27;

		font_info.char_infos[107].x = 419;
		font_info.char_infos[107].y = 0;
		font_info.char_infos[107].width = 51;
		font_info.char_infos[107].height = 83;
		font_info.char_infos[107].xoffset = 7;
		font_info.char_infos[107].yoffset = 32;
		font_info.char_infos[107].xadvance = 58;

		font_info.char_infos[108].x = 561;
		font_info.char_infos[108].y = 0;
		font_info.char_infos[108].width = 13;
		font_info.char_infos[108].height = 83;
		font_info.char_infos[108].xoffset = 7;
		font_info.char_infos[108].yoffset = 32;
		font_info.char_infos[108].xadvance = 27;

		font_info.char_infos[109].x = 86;
		font_info.char_infos[109].y = 430;
		font_info.char_infos[109].width = 82;
		font_info.char_infos[109].height = 63;
		font_info.char_infos[109].xoffset = 7;
		font_info.char_infos[109].yoffset = 52;
		font_info.char_infos[109].xadvance = 95;

		font_info.char_infos[110].x = 0;
		font_info.char_infos[110].y = 511;
		font_info.char_infos[110].width = 50;
		font_info.char_infos[110].height = 62;
		font_info.char_infos[110].xoffset = 7;
		font_info.char_infos[110].yoffset = 53;
		font_info.char_infos[110].xadvance = 62;

		font_info.char_infos[111].x = 468;
		font_info.char_infos[111].y = 409;
		font_info.char_infos[111].width = 51;
		font_info.char_infos[111].height = 62;
		font_info.char_infos[111].xoffset = 5;
		font_info.char_infos[111].yoffset = 53;
		font_info.char_infos[111].xadvance = 61;

		font_info.char_infos[112].x = 495;
		font_info.char_infos[112].y = 328;
		font_info.char_infos[112].width = 51;
		font_info.char_infos[112].height = 80;
		font_info.char_infos[112].xoffset = 7;
		font_info.char_infos[112].yoffset = 53;
		font_info.char_infos[112].xadvance = 63;

		font_info.char_infos[113].x = 442;
		font_info.char_infos[113].y = 328;
		font_info.char_infos[113].width = 52;
		font_info.char_infos[113].height = 80;
		font_info.char_infos[113].xoffset = 5;
		font_info.char_infos[113].yoffset = 53;
		font_info.char_infos[113].xadvance = 63;

		font_info.char_infos[114].x = 289;
		font_info.char_infos[114].y = 487;
		font_info.char_infos[114].width = 35;
		font_info.char_infos[114].height = 62;
		font_info.char_infos[114].xoffset = 7;
		font_info.char_infos[114].yoffset = 53;
		font_info.char_infos[114].xadvance = 44;

		font_info.char_infos[115].x = 51;
		font_info.char_infos[115].y = 507;
		font_info.char_infos[115].width = 49;
		font_info.char_infos[115].height = 62;
		font_info.char_infos[115].xoffset = 4;
		font_info.char_infos[115].yoffset = 53;
		font_info.char_infos[115].xadvance = 57;

		font_info.char_infos[116].x = 30;
		font_info.char_infos[116].y = 430;
		font_info.char_infos[116].width = 36;
		font_info.char_infos[116].height = 76;
		font_info.char_infos[116].xoffset = 1;
		font_info.char_infos[116].yoffset = 39;
		font_info.char_infos[116].xadvance = 39;

		font_info.char_infos[117].x = 220;
		font_info.char_infos[117].y = 430;
		font_info.char_infos[117].width = 50;
		font_info.char_infos[117].height = 63;
		font_info.char_infos[117].xoffset = 6;
		font_info.char_infos[117].yoffset = 53;
		font_info.char_infos[117].xadvance = 62;

		font_info.char_infos[118].x = 355;
		font_info.char_infos[118].y = 420;
		font_info.char_infos[118].width = 56;
		font_info.char_infos[118].height = 62;
		font_info.char_infos[118].xoffset = 0;
		font_info.char_infos[118].yoffset = 53;
		font_info.char_infos[118].xadvance = 56;

		font_info.char_infos[119].x = 271;
		font_info.char_infos[119].y = 424;
		font_info.char_infos[119].width = 83;
		font_info.char_infos[119].height = 62;
		font_info.char_infos[119].xoffset = 0;
		font_info.char_infos[119].yoffset = 53;
		font_info.char_infos[119].xadvance = 83;

		font_info.char_infos[120].x = 412;
		font_info.char_infos[120].y = 420;
		font_info.char_infos[120].width = 55;
		font_info.char_infos[120].height = 62;
		font_info.char_infos[120].xoffset = 0;
		font_info.char_infos[120].yoffset = 53;
		font_info.char_infos[120].xadvance = 56;

		font_info.char_infos[121].x = 0;
		font_info.char_infos[121].y = 349;
		font_info.char_infos[121].width = 56;
		font_info.char_infos[121].height = 80;
		font_info.char_infos[121].xoffset = 0;
		font_info.char_infos[121].yoffset = 53;
		font_info.char_infos[121].xadvance = 57;

		font_info.char_infos[122].x = 243;
		font_info.char_infos[122].y = 494;
		font_info.char_infos[122].width = 45;
		font_info.char_infos[122].height = 62;
		font_info.char_infos[122].xoffset = 3;
		font_info.char_infos[122].yoffset = 53;
		font_info.char_infos[122].xadvance = 51;

		font_info.char_infos[124].x = 0;
		font_info.char_infos[124].y = 0;
		font_info.char_infos[124].width = 13;
		font_info.char_infos[124].height = 105;
		font_info.char_infos[124].xoffset = 11;
		font_info.char_infos[124].yoffset = 28;
		font_info.char_infos[124].xadvance = 35;
	}

	// Display measurements
	public void InitUISizes()
	{
		// The clamp keeps the ratio between 1.25 and 1.7778. A 1920 by 1080 screen gives 1.7778
		// unchanged, 1280 by 1024 gives exactly 1.25, and a 2560 by 1080 screen (2.37) is held at
		// 1.7778, so the layout never gets wider than that ratio.
		m_screen_ratio = (float)Screen.width / (float)Screen.height;
		m_screen_ratio = Mathf.Clamp(m_screen_ratio, 1.25f, 1.7778f);
		m_ui_ratio = m_screen_ratio / DEFAULT_RATIO;
		// The half height of the UI in units shrinks as the ratio grows relative to DEFAULT_RATIO;
		// when the clamped ratio equals DEFAULT_RATIO it is exactly 360.
		TOP_OFFSET = 360 / m_ui_ratio;
		// Adding 0.5 before the int cast rounds the positive half height to the nearest whole
		// unit. FindMousePosition reads this camera size back, so mouse conversion uses the
		// rounded value, not TOP_OFFSET.
		gm.m_ui_camera.orthographicSize = (int)(TOP_OFFSET + 0.5f);
		// The horizontal half extent follows from the half height times the clamped ratio. The
		// four bounds below are symmetric about SCREEN_CENTER, with UI_TOP above it because y
		// grows downward.
		SIDE_OFFSET = (TOP_OFFSET * m_screen_ratio);
		UI_TOP = SCREEN_CENTER.y - TOP_OFFSET;
		UI_BOTTOM = SCREEN_CENTER.y + TOP_OFFSET;
		UI_LEFT = SCREEN_CENTER.x - SIDE_OFFSET;
		UI_RIGHT = SCREEN_CENTER.x + SIDE_OFFSET;
	}

	// UI can only move through active UI Elements and there must always be at least one alive
	public void Update()
	{
		// The mouse is resolved first, against the selection list built while drawing the previous
		// frame, so elements updating this frame see a current m_mouse_menu_selection.
		FindMousePosition();
		for (int iE = 0; iE < UIManager.MAX_ELEMENTS; iE++)
		{
			if (m_ui_element[iE].m_alive)
			{
				// Dead slots are skipped entirely; they keep their old data until CreateUIElement
				// reuses them.
				m_ui_element[iE].Update();
			}
		}

		// Sorting after the updates means an element created or killed during an element's Update
		// gets its draw place in the same frame.
		SortUIElements();
	}

	public bool MouseSelectUpdate()
	{
		// Returns true only while the mouse owns the menu, in which case whatever
		// m_mouse_menu_selection holds is copied over, including a value cleared elsewhere. When
		// it returns false the selection is left untouched for the controller path.
		if (m_menu_use_mouse)
		{
			if( m_mouse_menu_selection != m_menu_selection )
			{
				// The click plays only when the pointer lands on a different selection, not every
				// frame it rests on one.
				GameManager.m_audio_layer.PlayCue2D((int)SoundEffect.click_nav, 1.0f, 0.0f);
			}

			m_menu_selection = m_mouse_menu_selection;
			return true;
		}

		return false;
	}

	// Check if the user pressed an arrow key, set m_select_dir
	public bool PushedDir()
	{
		// Only one direction is reported per frame; if left and right are both pressed, left wins.
		// On false, m_select_dir keeps its previous value.
		if (Controls.JustPressed(CCInput.MENU_LEFT))
		{
			m_select_dir = -1;
			return true;
		}
		else if (Controls.JustPressed(CCInput.MENU_RIGHT))
		{
			m_select_dir = 1;
			return true;
		}

		return false;
	}

	public bool PushedSelect(int back_selection = -1)
	{
		// If select is pushed return whether there is a current menu_selection
		if (Controls.JustPressed(CCInput.MENU_SELECT))
		{
			// Select sets the direction to 1 even when nothing is selected, then returns true only
			// for a selection of 0 or more.
			m_select_dir = 1;
            
            if( m_menu_selection > -1 )
            {
                return true;
            }
            else
            {
                return false;
            }
		}
		else if (Controls.JustPressed(CCInput.MENU_BACK))
		{
			// With the default back_selection of -1 the back button is ignored. Otherwise it jumps
			// the selection to back_selection and returns true, as if that item had been selected.
			// Select is checked first, so it wins when both are pressed in one frame.
			if (back_selection > -1)
			{
				m_menu_selection = back_selection;
				return true;
			}
		}

		return false;
	}

	// Takes the next free pool slot; with all MAX_ELEMENTS alive the request is dropped
	public void CreateUIElement(Vector2 pos, int sort, UIElementType type, string msg = "", string header = "", float time = -1f)
	{
		// The search starts at m_next_element and wraps. For example, if m_next_element is 5, slot
		// 5 is alive and slot 6 is free, slot 6 is used and the next search starts at 7, wrapping
		// to 0 past the end. Recently freed slots near the front are therefore not reused at once.
		for (int i = 0; i < MAX_ELEMENTS; i++)
		{
			int e = (m_next_element + i) % MAX_ELEMENTS;
			if (!m_ui_element[e].m_alive)
			{
				m_ui_element[e].Init(pos, sort, type, msg, header, time);
				m_next_element = (e + 1) % MAX_ELEMENTS;
				return;
			}
		}
		// A full pool only logs; the caller gets no result and no element appears.
		Debug.Log("No free UI element for " + type);
	}

	public void DestroyAll()
	{
		for (int i = 0; i < MAX_ELEMENTS; i++)
		{
			m_ui_element[i].m_alive = false;
		}
		// Emptying the selection list and forgetting the previous position means mouse lookup and
		// controller navigation find nothing until elements draw items again, and the next
		// direction press starts from the first item.
		m_sl_num = 0;
		m_sl_prev_valid = false;
	}

	/// <summary>
	/// Only the alive flag is cleared; the selection list is left alone, so items from the killed
	/// elements can still be pointed at until the next redraw empties it.
	/// </summary>
	public void DestroyType(UIElementType type)
	{
		for (int i = 0; i < MAX_ELEMENTS; i++)
		{
			if (m_ui_element[i].m_alive && m_ui_element[i].m_type == type)
			{
				m_ui_element[i].m_alive = false;
			}
		}
	}

	public bool TypeExists(UIElementType type)
	{
		for (int i = 0; i < MAX_ELEMENTS; i++)
		{
			if (m_ui_element[i].m_alive && m_ui_element[i].m_type == type)
			{
				return true;
			}
		}
		return false;
	}

	// m_sorter[j] becomes live element j's place in draw order (-1 when dead); equal sort values
	// keep slot order because a taken place pushes the later element one further
	public void SortUIElements()
	{
		// All MAX_ELEMENTS places are cleared each call, so m_sort_used and m_sorter must have at
		// least MAX_ELEMENTS entries.
		m_num_elements = 0;
		for (int j = 0; j < MAX_ELEMENTS; j++)
		{
			m_sort_used[j] = false;
			m_sorter[j] = -1;
			if (m_ui_element[j].m_alive)
			{
				m_num_elements++;
			}
		}

		for (int j = 0; j < MAX_ELEMENTS; j++)
		{
			if (!m_ui_element[j].m_alive)
				continue;

			// An element's place starts as the number of live elements with a strictly lower sort
			// value. Example: live slots 0, 1 and 2 with sort 5, 3 and 5. Slot 0 counts one lower
			// value and takes place 1, slot 1 takes place 0, and slot 2 also counts one but finds
			// place 1 taken and moves to 2, giving m_sorter = [1, 0, 2]. Places are unique and run
			// from 0 to m_num_elements - 1.
			int place = 0;
			// Comparing every live element with every other costs MAX_ELEMENTS squared checks per
			// frame.
			for (int k = 0; k < MAX_ELEMENTS; k++)
			{
				if (m_ui_element[k].m_alive && m_ui_element[k].m_sort < m_ui_element[j].m_sort)
					place++;
			}
			while (m_sort_used[place])
				place++;
			m_sort_used[place] = true;
			m_sorter[j] = place;
		}
	}

	//=========================================================================
	// Selection list: the menu items drawn last frame, entry i at screen position m_sl_pos[i]
	// (y down) standing for menu selection m_sl_menu_select[i]. Draw empties it and the elements
	// add their items as they draw.
	//=========================================================================
	public void InitSelectionList()
	{
		// The count is reset and the previous position dropped, so navigation and mouse lookup
		// treat the list as empty until items are added.
		m_sl_pos = new Vector2[MAX_SL];
		m_sl_menu_select = new int[MAX_SL];
		m_sl_num = 0;
		m_sl_prev_valid = false;
	}

	/// <summary>
	/// Menu directions move m_menu_selection to the item that lies best that way from the current
	/// one (distance over how straight ahead, within 60 degrees) and hand control back from the
	/// mouse. Left and right navigate only while StateManager.option_dir leaves them to the menu.
	/// With no known current item the first one is taken.
	/// </summary>
	public void ControllerMenu()
	{
		Vector2 dir = Vector2.zero;
		// Up and down are checked before left and right, so a frame with several presses moves on
		// one axis only. Negative y is up because list positions grow downward.
		if (Controls.JustPressed(CCInput.MENU_UP))
			dir.y = -1f;
		else if (Controls.JustPressed(CCInput.MENU_DOWN))
			dir.y = 1f;
		else if (!StateManager.option_dir && Controls.JustPressed(CCInput.MENU_LEFT))
			dir.x = -1f;
		else if (!StateManager.option_dir && Controls.JustPressed(CCInput.MENU_RIGHT))
			dir.x = 1f;

		// Without a press or without items nothing changes, and the mouse keeps control.
		if (dir == Vector2.zero || m_sl_num == 0)
			return;

		// Any direction press takes control from the mouse, even one that then finds no item to
		// move to.
		m_menu_use_mouse = false;
		// The loop does not stop at the first match, so if several entries share the current
		// selection, the last one's position is used. If none match, the position remembered from
		// an earlier move is kept, so navigation carries on from where the last selected item was
		// drawn.
		for (int i = 0; i < m_sl_num; i++)
		{
			if (m_sl_menu_select[i] == m_menu_selection)
			{
				m_sl_prev_pos = m_sl_pos[i];
				m_sl_prev_valid = true;
			}
		}

		// With no remembered position the scoring loop is skipped and entry 0 is chosen.
		int best = m_sl_prev_valid ? -1 : 0;
		for (int i = 0; i < m_sl_num && m_sl_prev_valid; i++)
		{
			Vector2 d = m_sl_pos[i] - m_sl_prev_pos;
			float dist = d.magnitude;
			m_sl_score[i] = -1f;
			// The current item and any entry within 1 unit of the start point are excluded, which
			// also keeps the division by dist below away from zero.
			if (m_sl_menu_select[i] == m_menu_selection || dist < 1f)
				continue;

			m_sl_dir[i] = d / dist;
			// ahead is the cosine of the angle between the press direction and the direction to
			// the item; below 0.5 the item lies more than 60 degrees off and is ignored.
			float ahead = m_sl_dir[i].x * dir.x + m_sl_dir[i].y * dir.y;
			if (ahead < 0.5f)
				continue;

			// Dividing distance by ahead penalises items off to the side. Pressing down from (0,
			// 0): an item at (0, 40) scores 40 / 1 = 40, one at (30, 40) scores 50 / 0.8 = 62.5,
			// and one at (200, 40) has ahead about 0.196 and is skipped, so (0, 40) wins. On equal
			// scores the earlier entry is kept.
			m_sl_score[i] = dist / ahead;
			if (best < 0 || m_sl_score[i] < m_sl_score[best])
				best = i;
		}

		// If no item lies within 60 degrees, the selection stays put and no sound plays.
		if (best > -1)
		{
			m_menu_selection = m_sl_menu_select[best];
			m_sl_prev_pos = m_sl_pos[best];
			m_sl_prev_valid = true;
			GameManager.m_audio_layer.PlayCue2D((int)SoundEffect.click_nav, 1.0f, 0.0f);
		}
	}

	// Half size of the box around an item's position that counts as pointing at it
	const float SL_MOUSE_HALF_W = 240f;
	/// <summary>
	/// Together the two constants make a box 480 units wide and 40 tall around each item's
	/// position.
	/// </summary>
	const float SL_MOUSE_HALF_H = 20f;

	/// <summary>
	/// Turns the mouse pixel position into UI units (SCREEN_CENTER origin, y down, the UI camera's
	/// half height) and sets m_mouse_menu_selection to the nearest item whose box holds the
	/// pointer; otherwise it is left as is (StateManager clears it each frame). A mouse that moves
	/// takes menu control back from the controller.
	/// </summary>
	public void FindMousePosition()
	{
		Vector2 raw = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
		// The squared distance must exceed 4, so the pointer must move more than 2 pixels since
		// last frame to take control. Stillness does not hand control back; only a controller
		// direction does.
		if ((raw - m_raw_mouse_pos).sqrMagnitude > 4f)
		{
			m_menu_use_mouse = true;
		}
		m_raw_mouse_pos = raw;

		// The orthographic size is half the view height in units, so twice it over the pixel
		// height gives units per pixel. At 1080 pixels high with a size of 360 that is about
		// 0.667.
		float units_per_pixel = 2f * gm.m_ui_camera.orthographicSize / Screen.height;
		m_mouse_pos.x = SCREEN_CENTER.x + (raw.x - Screen.width * 0.5f) * units_per_pixel;
		// Screen y grows upward and UI y grows downward, so the offset is flipped. On a 1920 by
		// 1080 screen with size 360, the pointer at (960, 540) maps to SCREEN_CENTER, and at (960,
		// 0) it maps to SCREEN_CENTER.y + 360, the bottom edge.
		m_mouse_pos.y = SCREEN_CENTER.y + (Screen.height * 0.5f - raw.y) * units_per_pixel;

		float best = float.MaxValue;
		for (int i = 0; i < m_sl_num; i++)
		{
			Vector2 d = m_sl_pos[i] - m_mouse_pos;
			// Among items whose box holds the pointer, the one with the smallest squared distance
			// to its position wins. Because the comparison is strict, ties keep the earlier entry.
			// If no box holds the pointer, the previous value is kept.
			if (Mathf.Abs(d.x) < SL_MOUSE_HALF_W && Mathf.Abs(d.y) < SL_MOUSE_HALF_H && d.sqrMagnitude < best)
			{
				best = d.sqrMagnitude;
				m_mouse_menu_selection = m_sl_menu_select[i];
			}
		}
	}
} // end class

} // end namespace
