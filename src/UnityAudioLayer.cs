using UnityEngine;

public class UnityAudioLayer : MonoBehaviour
{
	private const int MAX_SOURCES = 128;
	
	public bool		m_debug_sounds=false;
	private int		m_a_open;
	AudioSource[]	m_a_source = new AudioSource[MAX_SOURCES];
	GameObject[]	m_a_object = new GameObject[MAX_SOURCES];
	// A paused source is not playing but keeps its sound until it is unpaused or stopped.
	bool[]			m_a_paused = new bool[MAX_SOURCES];
	
	AudioClip[]		m_sound_effects				= new AudioClip[(int)SoundEffect.NUM_SOUNDEFFECTS];
	string[] 		m_sound_effect_names		= new string[(int)SoundEffect.NUM_SOUNDEFFECTS];
	float[]			m_sound_effects_volume		= new float[(int)SoundEffect.NUM_SOUNDEFFECTS];
	float[]			m_sound_effects_pitch_amt	= new float[(int)SoundEffect.NUM_SOUNDEFFECTS];
	float[]			m_sound_effects_cooldown	= new float[(int)SoundEffect.NUM_SOUNDEFFECTS];
	
	//sound effects variety
	int[]		m_sound_effects_variants	= new int[(int)SoundEffect.NUM_SOUNDEFFECTS];


	public float m_volume_fx = 1.0f;
	
	public static float SOUND_VOLUME_MODIFIER = 0.75f;
	
	public static float MUSIC_VOLUME_MODIFIER = 0.75f;
	
	public bool m_music_enabled = true;

	private	AudioSource    	m_music_source;
	private	AudioLowPassFilter m_music_filter;
	public	int				m_prev_track;
	public	int				m_current_track;
	public	float 			m_current_filter;
	public	AudioClip [] 	m_music_clips				= new AudioClip[2];
	float []				m_music_clips_volume		= new float[2];
	
	public void InitSoundFX(){
		
		InitSFX( 1,		1.0f);
		InitSFX( 2,		1.0f);
		InitSFX( 3,		1.0f);
		InitSFX( 4,		1.0f);
		InitSFX( 5,		1.0f);
		InitSFX( 6,		1.0f);
		InitSFX( 7,		1.0f);
		InitSFX( 8,		1.0f);
		InitSFX( 9,		1.0f);
		InitSFX( 10,	1.0f);
		InitSFX( 11,	1.0f);
		InitSFX( 12,	1.0f);
		InitSFX( 13,	1.0f);
		
		InitSFX( 20,	1.0f);
		InitSFX( 21,	1.0f);
		// The calls are grouped by kind rather than by index. Order does not matter because each
		// call only writes its own slot.
		InitSFX( 31,	0.8f);
		InitSFX( 22,	1.0f);
		InitSFX( 23,	1.0f);
		InitSFX( 32,	0.5f);
		InitSFX( 24,	1.0f);
		InitSFX( 25,	1.0f);
		InitSFX( 26,	0.8f);
		InitSFX( 33,	0.8f);
		InitSFX( 37,	0.8f);
		InitSFX( 41,	0.8f);
		
		InitSFX( 34,	1.0f);
		InitSFX( 35,	1.0f);
		InitSFX( 36,	1.0f);
		InitSFX( 38,	0.5f);
		InitSFX( 39,	0.5f);
		InitSFX( 40,	0.5f);
		InitSFX( 30,	1.0f);
		InitSFX( 71,	0.5f,0.1f);
		InitSFX( 75,	0.6f);
		
		InitSFX( 14,	1.0f);
		InitSFX( 15,	1.0f);
		InitSFX( 16,	0.6f);
		InitSFX( 17,	0.6f);
		
		InitSFX( 78,	0.5f, -0.25f );
		
		InitSFX( 56,	0.3f);
		
		InitSFX( 79, 	1.1f, 0.2f);
		
		InitSFX( 80,	1.0f,0.1f);
		InitSFX( 81,	1.0f,0.1f);
		
		InitSFX( 83,	0.6f,0.1f);
		
	}
	
	public AudioClip GetClip(int idx){
		return m_sound_effects[idx];
	}

	public void InitAudio(){

		InitSFXVolumeLevels();

		//create 128 source objects for audio playback
		for(int i=0;i<MAX_SOURCES;i++){
			m_a_object[i] = new GameObject("zz_audio"+i);
			m_a_source[i] = m_a_object[i].AddComponent<AudioSource>();
			m_a_object[i].transform.parent = GameManager.m_container_audio.transform;
		}
		

		InitMusic();
		PlayMusic(1);
	
	}

	public void InitSFXVolumeLevels(){
		
		// The settings value is scaled by 0.1, so an option of 10 gives full volume. Calling this
		// again reloads every clip and resets the volume and pitch tables, so volumes are never
		// scaled twice.
		SOUND_VOLUME_MODIFIER = Overload.StateManager.opt_volume_sfx*0.1f;
		
		//initialize all sound effects
		for( int i = 1; i < (int)SoundEffect.NUM_SOUNDEFFECTS; ++i ){
			//get the sound effect name
			m_sound_effect_names[i] 	= ((SoundEffect)i).ToString().ToLower();
			
			//load the sound effect, set name
			m_sound_effects[i] 			= (AudioClip)Resources.Load( "SoundFX/" + m_sound_effect_names[ i ] );

			//reset its volume, pitch, and cooldown
			m_sound_effects_volume[i] 		= 1.0f;
			m_sound_effects_pitch_amt[i]	= 0.0f;
			m_sound_effects_cooldown[i] 	= 0.0f;
			
			m_sound_effects_variants[i] = 0;

		}
		
		//initialize dynamic volumes for sfx
		InitSoundFX();
		// This loop starts at 0 while the load loop starts at 1. Slot 0 holds no clip, and its
		// volume is still its default of zero, so scaling it has no effect.
		for( int i = 0; i < (int)SoundEffect.NUM_SOUNDEFFECTS; ++i ){
			//adjust volume
			m_sound_effects_volume[i]	*= SOUND_VOLUME_MODIFIER;
		}
		
	}
	
	public void InitSFX(int idx,float vol=1.0f, float pitch = 0.0f){
		m_sound_effects_volume[idx] 	= vol;
		m_sound_effects_pitch_amt[idx]	= pitch;
		m_sound_effects_variants[idx]	= 0;
	}

	public void UpdateAudio(){

		//update audio playback
		for( int i = 0; i < (int)SoundEffect.NUM_SOUNDEFFECTS; ++i ){
			//check cooldown
			if( m_sound_effects_cooldown[i] > 0 ){
				m_sound_effects_cooldown[i] -= Time.deltaTime;
			}
		}
		
		//find an open source idx
		FindNextOpenAudioSlot();
	}
	
	public void FindNextOpenAudioSlot(){
		
		// Reset to -1 first, so "no free source" is reported when every source exists and is
		// playing. Only the first free slot is taken; a missing source is rebuilt and reused.
		m_a_open = -1;
		
		for(int i=0;i<MAX_SOURCES;i++){		
			
			if(m_a_source[i] == null){
				
				//reinitialize this source
				
				m_a_object[i] = new GameObject("zz_audio"+i);
				// A pooled object can be destroyed by a parent it was attached to with
				// SetSoundParent. Null detection then rebuilds the source in the same slot.
				m_a_source[i] = m_a_object[i].AddComponent<AudioSource>();
				m_a_object[i].transform.parent = GameManager.m_container_audio.transform;
				m_a_paused[i] = false;
				
				m_a_open = i;
				return;
			}else{

				if(!m_a_source[i].isPlaying && !m_a_paused[i]){
					m_a_open = i;
					return;
				}
				
			}
		}
		
	}
	
	//check if a sound can play
	public bool CanPlaySoundWithCooldown(int effect, float cooldown){
		
		//check cooldown
		if( m_sound_effects_cooldown[effect] <= 0 ){
			
			//set new cooldown, returning that 
			//a sound can play
			m_sound_effects_cooldown[effect] = cooldown;
			// The cooldown is set only when permission is granted, so a blocked request does not
			// extend the wait. UpdateAudio counts it down by deltaTime each frame.
			return true;
		}
		
		//sound cannot play
		return false;
	}
	
	//stops all sounds currently playing
	public void KillAllSounds(){
		
		for( int i = 0; i < MAX_SOURCES; ++i ){
			//if there is a sound, and it's playing
			//stop it
			if( m_a_source[i] && m_a_source[i].isPlaying){
				m_a_source[i].Stop();
			}
			m_a_paused[i] = false;
		}
	}
	
	
	public void StopSound(int idx){
		
		// Indexes of -1 come from failed plays and are ignored, as are sources destroyed with what
		// they were attached to. A stale index may now refer to a slot reused by another sound.
		if(idx>-1 && m_a_source[idx]){
			if(m_a_source[idx].isPlaying){
				m_a_source[idx].Stop();
			}
			m_a_paused[idx] = false;
		}
		
	}
	
	public void SetSoundVolume(int idx, float new_volume){
		
		if(idx>-1 && m_a_source[idx]){
			m_a_source[idx].volume = new_volume;
		}
		
	}
	
	public void SetSoundProps(int idx, float new_volume,float new_pitch){
		if(idx>-1 && m_a_source[idx]){
			m_a_source[idx].volume 	= new_volume;
			// This uses the same offset convention as PlaySound, so 0 means normal pitch.
			m_a_source[idx].pitch 	= 1.0f + new_pitch;
		}
	}
	
	public void SetSoundParent(int idx, Transform trans){
		
		if(idx>-1 && m_a_source[idx]){
			m_a_source[idx].transform.parent = trans;
		}
		
	}
	
	public float GetSoundVolume(int idx){
		
		if(idx>-1 && m_a_source[idx]){
			return m_a_source[idx].volume;
		}
		
		return 0;
	}
	
	public void PauseSound(int idx){
		
		if(idx>-1 && m_a_source[idx]){
			if(m_a_source[idx].isPlaying){
				m_a_source[idx].Pause();
				m_a_paused[idx] = true;
			}
		}
		
	}
	
	public void UnPauseSound(int idx){
		
		
		if(idx>-1 && m_a_source[idx]){
			if(!m_a_source[idx].isPlaying){
				m_a_source[idx].UnPause();
			}
			m_a_paused[idx] = false;
		}
		
	}
	
	private int PlaySound( int effect,Vector3 pos3d, float vol, float pitch,bool is3d,bool loop=false){


		//if no free audio slot, or it went with an object it was attached to, find one
		if(m_a_open < 0 || m_a_source[m_a_open] == null){
			// m_a_open is normally found ahead of time after each play and each frame. This retry
			// covers sources that finished since then. A result of -1 means the sound is dropped.
			FindNextOpenAudioSlot();
			if(m_a_open < 0){
				if( m_debug_sounds ){
	  				Debug.Log("NO FREE SOUND SLOTS!");
	  			}
				return -1;
			}
		}
		
		int idx = m_a_open;

		//enable this object
		m_a_object[idx].transform.parent = GameManager.m_container_audio.transform;
		m_a_object[idx].SetActive(true);

		//set position
		m_a_object[idx].transform.position = pos3d;

		//set clip data
		m_a_source[idx].clip 			= m_sound_effects[effect];
		m_a_source[idx].volume 			= vol;
		//set 3d spacial blend value
		m_a_source[idx].spatialBlend	= is3d ? 1.0f : 0.0f;

		//set dynamic properties
		m_a_source[idx].loop 			= loop;
		// Pitch values are offsets from normal speed, so 0.1 plays at 1.1x and -0.25 plays at
		// 0.75x.
		m_a_source[idx].pitch 			= 1.0f + pitch;

		//play
		m_a_source[idx].Play();

		//find new open audio source
		FindNextOpenAudioSlot();

		return idx;
	}
	
	public int PlayCuePos(int effect,Vector3 pos, float vol=1.0f, float pitch=0.0f) {
		
		//adjust pitch
		pitch += m_sound_effects_pitch_amt[effect];
		
		//attempt to play sound in 3D space
		return PlaySound( effect, pos, m_sound_effects_volume[ effect ] * vol * m_volume_fx, pitch, true,false);
	}
	
	public int PlayCueTransform(int effect,Transform trans, float vol=1.0f, float pitch=0.0f) {
		
		pitch += m_sound_effects_pitch_amt[effect];
		
		//attempt to play sound in 3D space
		int snd = PlaySound( effect, trans.position, m_sound_effects_volume[ effect ] * vol * m_volume_fx, pitch,true,false);
		
		// If PlaySound returned -1, SetSoundParent ignores it, and -1 is passed back to the
		// caller.
		SetSoundParent(snd,trans);
		
		return snd;
	}
	
	public int PlayCuePosLoop(int effect,Vector3 pos, float vol=1.0f, float pitch=0.0f) {
		
		//adjust pitch
		pitch += m_sound_effects_pitch_amt[effect];
		
		//attempt to play sound in 3D space
		return PlaySound( effect, pos, m_sound_effects_volume[ effect ] * vol * m_volume_fx, pitch, true,true);
	}
	
	public int PlayCue2D(int effect,float vol=1.0f, float pitch=0.0f) {
		
		//adjust pitch
		pitch += m_sound_effects_pitch_amt[effect];
		
		//attempt to play sound in 2D space
		return PlaySound( effect, Vector3.zero, m_sound_effects_volume[ effect ] * vol * m_volume_fx, pitch, false,false);
	}
	
		public int PlayCue2DLoop(int effect,float vol=1.0f, float pitch=0.0f) {
		
		//adjust pitch
		pitch += m_sound_effects_pitch_amt[effect];
		
		//attempt to play sound in 2D space
		return PlaySound( effect, Vector3.zero, m_sound_effects_volume[ effect ] * vol * m_volume_fx, pitch,false,true);
	}
	
	public void InitMusic(){
		
		m_music_source 		= gameObject.AddComponent<AudioSource>();
		m_music_filter  	= gameObject.AddComponent<AudioLowPassFilter>();
		
		m_music_source.priority = 0;

		InitMusicVolume();
		
		// Setting the track to -1 makes the first PlayMusic call with any valid track actually
		// start playback.
		m_current_track		= -1;
	}
	
	public void InitMusicVolume(){

		MUSIC_VOLUME_MODIFIER = Overload.StateManager.opt_volume_music*0.1f;
	
		// These are the per-track base levels, scaled by the music option. For example, 0.40 x
		// 0.75 gives 0.30.
		m_music_clips_volume[0] = 0.40f;
		m_music_clips_volume[1] = 0.35f;
		
		for(int i=0;i<2;i++){
			m_music_clips_volume[i] = m_music_clips_volume[i] * MUSIC_VOLUME_MODIFIER;
		}

	}
	
	public void PlayCurrentTrack(){
		
		if(m_music_enabled){
		
			if(m_music_source.isPlaying){
				m_music_source.Stop();
			}
	
			m_music_source.clip 			= m_music_clips[ m_current_track ];
			m_music_source.volume 			= m_music_clips_volume[ m_current_track ];
			m_music_source.timeSamples 		= 0;
			m_music_source.loop 			= true;
			
			m_music_source.priority = 0;
			
			m_music_source.Play();
			// The filter is applied after Play so a new track picks up the current muffling. This
			// call also steps the filter toward m_current_filter itself and resets pitch to 1.
			AdjustMusicFilter(m_current_filter);
		}else{
		
			if(m_music_source.isPlaying){
				m_music_source.Stop();
			}
		}
		
	}
	
	public void StopMusic(){
	
		if(m_music_source.isPlaying){
			m_music_source.Stop();
		}
		
	}

	public void AdjustMusicVolume(float volume){
		// The volume is relative to the track's base level, so 1 restores it to that level.
		if (m_current_track > -1 && m_music_source != null)
			m_music_source.volume = m_music_clips_volume[ m_current_track ]*volume;
	}

	public void AdjustMusicFilter(float filter, float pitch = 0){

		if (m_music_source==null)
			return;
		
		//special interp func for filter
		
		if(filter<m_current_filter){
			// Fading toward less muffling moves at 3 units of FRAMETIME_UI per call and is floored
			// at 0; fading toward more muffling moves at 5 per call and is capped at the target.
			// The filter therefore eases over several calls instead of jumping to the requested
			// value.
			m_current_filter = Mathf.Max( m_current_filter - (RUtility.FRAMETIME_UI)*3,filter);
			m_current_filter = Mathf.Max( 0, m_current_filter);
		}else{
			m_current_filter = Mathf.Min( m_current_filter + (RUtility.FRAMETIME_UI)*5,filter);
		}
		
		// m_current_filter is clamped to 0..1 and mapped through Sinerp, so 0 gives a cutoff of
		// 21000 Hz (no audible muffling) and 1 gives 1000 Hz.
		m_music_filter.cutoffFrequency 	= 21000 - Mathfx.Sinerp(0, 1, Mathf.Clamp01(m_current_filter))*20000;
		m_music_filter.lowpassResonanceQ = 1 + m_current_filter*.5f;
		
		
		//adjust pitch
		m_music_source.pitch = 1 + pitch;
		
	}

	public void PauseMusic(){
		
		if( m_music_source != null ){
			m_music_source.Pause();
		}
		
	}
	
	public void UnPauseMusic(){
		
		if( m_music_source != null ){
			if(!m_music_source.isPlaying){
				m_music_source.Play();
			}
		}
		
	}

	public void PlayMusic(int track, bool force = false){
		
		// Requesting the same track again does nothing unless force is set, which keeps the track
		// from restarting from the beginning.
		if(track!=m_current_track || force){
			m_prev_track = m_current_track;
			
			m_current_track = track;
			PlayCurrentTrack();
		}
	}
	
} //end class
