/*
 * Central audio player that keeps pools of AudioSource children for sound effects and background
 * music and reuses them instead of creating new ones each time. Clips come from an inspector list
 * indexed by name, so string calls on unknown names do nothing, while the named helper methods
 * index the dictionary directly. Update does the frame work: it fades out replaced music, returns
 * finished effect sources to the idle stack and fades the looping mosquito warning. Volumes are
 * read from Configure_Data at play time. Do_Pause and Resume_Pause are meant to be called as a
 * pair.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG;
using DG.Tweening;
using Spine.Unity;

public class Audio_Manager : MonoBehaviour {
	static private Audio_Manager instance;
	private AudioSource mosquito_warming;
	private bool warming_fade_out;
	private AudioSource vacuum_se;
	/// <summary>
	/// Idle effect sources wait here; a source moves to active_se_list when played and back here in
	/// Update once it stops.
	/// </summary>
	private Stack<AudioSource> idle_se_stack;
	private List<AudioSource> active_se_list;
	private Stack<AudioSource> idle_bgm_stack;
	/// <summary>
	/// Music sources that were replaced by play_bgm and are fading out; once silent they are
	/// stopped and pushed onto idle_bgm_stack.
	/// </summary>
	private Queue<AudioSource> volume_down_bgm_queue;
	private List<AudioSource> normal_bgm_list;
	/// <summary>
	/// Reset to 1 every frame and halved on each call, so repeated death or heal sounds in one
	/// frame play at 1, 0.5, 0.25 and so on.
	/// </summary>
	private float dead_volume = 1;
	private float heal_volume = 1;
	[SerializeField]
	private List<AudioClip> audio_list;
	private Dictionary<string, AudioClip> audio_dic;
	private bool has_vacuum;
	static public Audio_Manager Ins(){
		return instance;
	}
	// Use this for initialization
	void Awake () {
		if(instance==null){
			instance = this;
			gameObject.AddComponent<AudioListener>();
			init();
		}
	}
	private void init(){
		idle_se_stack = new Stack<AudioSource>();
		active_se_list = new List<AudioSource>();
		idle_bgm_stack = new Stack<AudioSource>();
		volume_down_bgm_queue = new Queue<AudioSource>();
		normal_bgm_list = new List<AudioSource>();
		audio_dic = new Dictionary<string,AudioClip>();
		foreach(AudioClip clip in audio_list){
			// Dictionary.Add throws if two clips share a name.
			audio_dic.Add(clip.name,clip);
		}
	}
	private AudioSource add_new_audiosource(){
		GameObject temp_game_object = new GameObject();
		temp_game_object.transform.SetParent(transform);
		temp_game_object.transform.localPosition = Vector3.zero;
		return temp_game_object.AddComponent<AudioSource>();
	}
	void Update(){
		dead_volume = 1;
		heal_volume = 1;
		if(volume_down_bgm_queue.Count>0){
			foreach(AudioSource audio in volume_down_bgm_queue){
				// Volume drops by the configured music volume over BGM_FADE_OUT_TIME, so a track
				// at full volume reaches zero after that many seconds.
				audio.volume -= Configure_Data.Ins().Bgm_Volume/Define.BGM_FADE_OUT_TIME * Time.deltaTime;
			}
			// Only the oldest faded track is checked and recycled, at most one per frame.
			AudioSource temp_audio = volume_down_bgm_queue.Peek();
			if(temp_audio.volume <= 0){
				volume_down_bgm_queue.Dequeue();
				temp_audio.Stop();
				idle_bgm_stack.Push(temp_audio);
			}
		}
		// Runs backwards so RemoveAt does not skip the next element.
		for(int i = active_se_list.Count-1;i>=0;i--){
			if(!active_se_list[i].isPlaying){
				idle_se_stack.Push(active_se_list[i]);
				active_se_list.RemoveAt(i);
			}
		}
		if(warming_fade_out){
			mosquito_warming.volume -= Configure_Data.Ins().Se_Volume*Time.deltaTime/Define.MOSQUITO_WARMING_FADE_OUT_TIME;
			if(mosquito_warming.volume <= 0){
				warming_fade_out = false;
				mosquito_warming.Stop();
			}
		}
	}
	public void set_bgm_volume(float value){
		Configure_Data.Ins().Bgm_Volume = value;
		foreach(AudioSource audio in normal_bgm_list){
			audio.volume = value;
		}
	}
	public void set_se_volume(float value){
		Configure_Data.Ins().Se_Volume = value;
	}
	public void play_bgm(string name){
		if(audio_dic.ContainsKey(name)){
			play_bgm(audio_dic[name]);
		}
	}
	/// <summary>
	/// Does nothing if the clip is already the current track, so calling it every scene load does
	/// not restart the music.
	/// </summary>
	public void play_bgm(AudioClip clip){
		foreach(AudioSource audio in normal_bgm_list){
			if(audio.clip == clip){
				return;
			}
		}
		AudioSource temp_audio;
		if(idle_bgm_stack.Count>0){
			temp_audio = idle_bgm_stack.Pop();
		}
		else{
			temp_audio = add_new_audiosource();
		}
		temp_audio.clip = clip;
		temp_audio.loop = true;
		temp_audio.volume = Configure_Data.Ins().Bgm_Volume;
		// The new track starts after BGM_SWITCH_DELAY while the old tracks fade out in Update.
		temp_audio.PlayDelayed(Define.BGM_SWITCH_DELAY);
		foreach(AudioSource audio in normal_bgm_list){
			volume_down_bgm_queue.Enqueue(audio);
		}
		normal_bgm_list.Clear();
		normal_bgm_list.Add(temp_audio);
	}
	public void play_mosquito_dead_se(){
		play_se(audio_dic["Mosquito_Die"],dead_volume);
		dead_volume /=2;
	}
	public void play_heal_se(){
		play_se(audio_dic["Heal"],heal_volume);
		heal_volume /=2;
	}
	public void play_se(string name){
		if(audio_dic.ContainsKey(name)){
			play_se(audio_dic[name]);
		}
	}
	public void play_se(AudioClip clip,float volume_value = 1){
		AudioSource temp_audio;
		if(idle_se_stack.Count>0){
			temp_audio = idle_se_stack.Pop();
		}else{
			temp_audio = add_new_audiosource();
		}
		active_se_list.Add(temp_audio);
		// PlayOneShot does not set clip, so isPlaying alone tells Update when the source can be
		// reused.
		temp_audio.PlayOneShot(clip,Configure_Data.Ins().Se_Volume*volume_value);
	}
	public void play_mosquito_sound(){
		float random_volume = Random.Range(0.1f,0.3f);
		play_se(audio_dic["Mosquito_SE_Fly"],random_volume);
	}
	public void set_mosquito_warming(bool is_active){
		if(mosquito_warming ==null){
			mosquito_warming = add_new_audiosource();
			mosquito_warming.loop = true;
			mosquito_warming.clip =audio_dic["Mosquito_SE_Stop"];
		}
		if(is_active){
			warming_fade_out = false;
			mosquito_warming.volume = Configure_Data.Ins().Se_Volume;
			mosquito_warming.Play();
		}else{
			warming_fade_out = true;
		}
	}
	public void set_vacuum_se(bool is_active){
		if(vacuum_se == null){
			vacuum_se = add_new_audiosource();
			vacuum_se.loop = false;
			vacuum_se.clip = audio_dic["Vacuum"];
		}
		if(is_active){
			// Time is in seconds: before 3 or past 11 the clip restarts from 0; between them it
			// jumps back to 3, so holding the vacuum repeats the middle part.
			if(vacuum_se.time < 3 || vacuum_se.time >11){
				vacuum_se.time = 0;
			}else{
				vacuum_se.time = 3;
			}
			vacuum_se.volume = Configure_Data.Ins().Se_Volume;
			vacuum_se.Play();
		}else{
			// Turning the vacuum off skips to 11 and lets the clip play its remaining part instead
			// of stopping at once.
			vacuum_se.time = 11;
		}
	}
	public void Do_Pause(){
		has_vacuum = false;
		if(vacuum_se != null && vacuum_se.isPlaying){
			has_vacuum = true;
			vacuum_se.Pause();
		}
		foreach(AudioSource audio in active_se_list){
			if(audio !=null){
				audio.Pause();
			}
		}
		// The warning fades out in Update rather than stopping immediately.
		set_mosquito_warming(false);
	}

	public void Resume_Pause(){
		if(has_vacuum && vacuum_se != null){
			vacuum_se.Play();
		}
		foreach(AudioSource audio in active_se_list){
			if(audio !=null){
				audio.UnPause();
			}
		}
	}
}
