// Sound effect slots: slot i is loaded from Resources "SoundFX/" + name in lower case.
// Slots 28/30, 56/78, 59/60, 68, 81, 83-96 are played by number, so their names are fixed.
public enum SoundEffect
{
	none,	// 0
	XPL_SEEK_WEAP,
	XPL_SEEK_MISSILE,
	XPL_SMALL_HIT,
	XPL_MID_HIT,
	XPL_CRAH,
	XPL_XPLODE,
	XPL_XPLODE_0,
	XPL_XPLODE_1,	// 8
	XPL_ROBOT_SM_XPLODE,
	XPL_ROBOT_MULTI_XPLODE,
	XPL_BSTR_START,
	XPL_BSTR_LOOP,
	XPL_BSTR_STOP,
	XPL_PLAYER_FIRE_SML,
	XPL_DRILLER_FIRE,
	XPL_THUNDER_CHARGE,	// 16
	XPL_FLARE,
	XPL_ROBOT_HIT_1,
	XPL_ROBOT_HIT_1_EXP,
	XPL_ROBOT_HIT_2,
	fire_drone,
	fire_dual_left,
	fire_dual_right,
	fire_miniboss,	// 24
	charger_charge,
	door_open,
	door_close,
	robot_explode,	// 28: debris, major explosion
	robot_die,
	robot_explode_small,	// 30: debris, explosion
	robot_damage_explode,
	IMPACT_ROBO_1,	// 32
	sfx_33,
	sfx_34,
	sfx_35,
	sfx_36,
	sfx_37,
	sfx_38,
	sfx_39,
	sfx_40,	// 40
	sfx_41,
	sfx_42,
	sfx_43,
	sfx_44,
	sfx_45,
	sfx_46,
	sfx_47,
	sfx_48,	// 48
	sfx_49,
	sfx_50,
	sfx_51,
	sfx_52,
	sfx_53,
	sfx_54,
	sfx_55,
	powerup_pickup1,	// 56: pickup
	sfx_57,
	sfx_58,
	blade_loop_1,	// 59: blade spin loop
	blade_loop_2,	// 60: blade spin loop
	sfx_61,
	sfx_62,
	sfx_63,
	sfx_64,	// 64
	sfx_65,
	sfx_66,
	sfx_67,
	charger_hit,	// 68: charger hits the player
	sfx_69,
	sfx_70,
	sfx_71,
	sfx_72,	// 72
	sfx_73,
	sfx_74,
	sfx_75,
	sfx_76,
	sfx_77,
	powerup_pickup2,	// 78: pickup
	sfx_79,
	sfx_80,	// 80
	click_nav,	// 81: menu move
	sfx_82,
	click_value,	// 83: menu value change
	alarm,	// 84: self-destruct alarm
	self_destruct_on,	// 85: self-destruct on
	final_blast,	// 86: final blast
	count_1,	// 87: spoken counts 1..10 (86 + count)
	count_2,	// 88
	count_3,
	count_4,
	count_5,
	count_6,
	count_7,
	count_8,
	count_9,
	count_10,	// 96
	NUM_SOUNDEFFECTS	// 97
}
