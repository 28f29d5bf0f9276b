using UnityEngine;
using Rewired;
using System.IO;
using System.Reflection;

namespace Overload
{
	public class CameraShakeManager
	{
		/// <summary>
		/// Fixed pool; when all are busy a new shake overwrites one already playing.
		/// </summary>
		public const int MAX_SHAKES = 200;
		public ActiveCameraShake[] m_active_shakes;
		public int m_next_shake = 0;
		public CameraShakePreset[] m_preset;
		private GameManager gm;

		public CameraShakeManager(GameManager g)
		{
			gm = g;
			
			//one preset per camera shake type
			m_preset = new CameraShakePreset[(int)CameraShakeType.NUM];
			for(int i = 0; i < (int)CameraShakeType.NUM; i++)
			{
				m_preset[i] = new CameraShakePreset();
			}
			
			m_active_shakes = new ActiveCameraShake[MAX_SHAKES];
			for(int i = 0; i < MAX_SHAKES; i++)
			{
				m_active_shakes[i] = new ActiveCameraShake();
			}
			
			m_next_shake = 0;			
			ReadPresetData();
		}
		
		public void PlayCameraShake(CameraShakeType cst, float intensity_mod, float timer_mod)
		{
			// The slot is started before the search, so a new shake always plays even when the
			// pool is full.
			m_active_shakes[m_next_shake].StartShake(m_preset[(int)cst], intensity_mod, timer_mod);
			FindNextInactiveShake(m_next_shake);
		}
		
		public void FindNextInactiveShake(int stop_at_shake)
		{
			//move it ahead
			m_next_shake = (m_next_shake + 1) % MAX_SHAKES;
			
			//if the next is off, do it
			if(m_active_shakes[m_next_shake].m_done_playing)
			{
				return;
			}
			
			//if we've cycled back to the beginning, force the previous shake to be overridden
			if(m_next_shake == stop_at_shake)
			{
				// After a full cycle, step back one so the next shake overwrites the slot just
				// before the one started.
				m_next_shake = (m_next_shake + MAX_SHAKES - 1) % MAX_SHAKES;
				return;
			}
			
			// Recursion can go up to MAX_SHAKES deep when the pool is nearly full.
			FindNextInactiveShake(stop_at_shake);
		}
		
		public void CalculateShakes(out Vector3 camera_shake, out Vector3 player_shake)
		{
			camera_shake = Vector3.zero;
			player_shake = Vector3.zero;
			
			//calculate the stick vibration -- not very cheap, this.
			float vibrate_left = 0.0f;
			float vibrate_right = 0.0f;
			
			for(int i = 0; i < MAX_SHAKES; i++)
			{
				if(!m_active_shakes[i].m_done_playing)
				{
					// Each active shake adds its offset to the totals and can raise the left and
					// right motor strengths of the stick vibration.
					m_active_shakes[i].CalculateShake(ref camera_shake, ref player_shake, ref vibrate_left, ref vibrate_right);
				}
			}
			
			Controls.VibrateStick(vibrate_left, vibrate_right);
		}

		public void KillAllShakes()
		{
			for(int i = 0; i < MAX_SHAKES; i++)
			{
				m_active_shakes[i].m_done_playing = true;
			}
		}

		public void TestReflection()
		{
			CameraShakePreset csp = m_preset[2];
			FieldInfo info = csp.GetType().GetField("m_noise");
			float value = (float)info.GetValue(csp);
			
			Debug.Log("Noise for CSP was now set to: " + value);
			
			csp.GetType().GetField("m_noise").SetValue(csp, 10f);
			
			Debug.Log("Noise for CSP is now set to: " + csp.m_noise);
		}

		public void ReadPresetData()
		{
			string path = "Data" + RUtility.DIR_SEP + "camera_shake_data";
			TextAsset ta = (TextAsset)Resources.Load(path, typeof(TextAsset));
			if(ta == null)
			{
				Debug.Log("DATA NOT FOUND: " + path);
				return;
			}
			
			StringReader sr = new StringReader(ta.text);
			if(sr == null)
			{
				Debug.Log("DATA NOT READABLE: " + path);
				return;
			}
			
			//first line is an identifier
			string ret_str_pre = sr.ReadLine();
			// Throws if the file is empty, since ReadLine then returns null.
			if(!ret_str_pre.Contains("OVERLOAD_DATA"))
			{
				Debug.Log("DOESN'T APPEAR TO BE AN OVERLOAD DATA FILE: " + path);
				return;
			}

			//read the expected amount of camera shakes in this file
			int count = int.Parse(sr.ReadLine());
			
			//for each of the camera shake entries...
			for(int i = 0; i < count; i++)
			{
				//each entry starts with the name of its camera shake type
				string type_str = sr.ReadLine();
				// Throws on a name that is not in CameraShakeType.
				int type_id = (int)System.Enum.Parse(typeof(CameraShakeType), type_str);
				
				//validate that this is a camera shake we set
				if(type_id >= 0 && type_id < (int)CameraShakeType.NUM)
				{
					CameraShakePreset csp = m_preset[type_id];
					string ret_str = sr.ReadLine();

					while(ret_str != "END_ENTRY")
					{
						string[] name_value = ret_str.Split(new char[]{';'});

						// "group.field;value" sets a field inside one of the four prop groups;
						// other group names are ignored.
						string[] name_parts = name_value[0].Split(new char[]{'.'});

						if(name_parts.Length > 1)
						{
							// A name that is not a field gives null info and throws here.
							FieldInfo info = csp.GetType().GetField(name_parts[0]);

							switch(info.Name)
							{
								case "m_noise_props": 
									RUtility.ReadField(csp.m_noise_props, name_parts[1], name_value[1]);
									break;
								case "m_wave_props":
									RUtility.ReadField(csp.m_wave_props, name_parts[1], name_value[1]);
									break;
								case "m_linear_props":
									RUtility.ReadField(csp.m_linear_props, name_parts[1], name_value[1]);
									break;
								case "m_drift_props":
									RUtility.ReadField(csp.m_drift_props, name_parts[1], name_value[1]);
									break;
							}
						}
						else
						{
							RUtility.ReadField(csp, name_value[0], name_value[1]);
						}
						
						ret_str = sr.ReadLine();
					}
				}
				//skip invalid entries
				else
				{
					Debug.Log("FOUND AN INVALID CAMERA SHAKE ENTRY: " + type_str);
					string ret_str = sr.ReadLine();
					
					while(ret_str != "END_ENTRY")
					{
						ret_str = sr.ReadLine();
					}
				}
			}
		}
	}
}
