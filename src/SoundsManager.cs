/*
 * Plays background music and one-shot sound effects, choosing clips by the integer ids declared
 * below. Start stores the singleton, and init must run before the music methods because it creates
 * the looping music source they use. Track switches go through changeMusic, which fades the
 * current music to zero with iTween, calls itself back on completion, then stops and plays the id
 * held in __currentMusic. update reads saved settings to turn music and sounds on or off.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SoundsManager : MonoBehaviour
{
	// main music
	public const int MUSIC_NO_MUSIC				= -1;
	public const int MUSIC_MAIN 				= 0;
	public const int MUSIC_GAME 				= 1;

	// sounds
	public const int SOUNDS_BUBBLE_THROWN		= 0;
	public const int SOUNDS_BUBBLE_GROW			= 1;
	public const int SOUNDS_BUBBLE_HIT			= 2;
	public const int SOUNDS_BUBBLE_EXPLODE		= 3;
	public const int SOUNDS_BOMBE_EXPLODE		= 4;
	public const int SOUNDS_BULLE_RETARDEMENT	= 5;
	public const int SOUNDS_BONUS				= 6;
	public const int SOUNDS_COMBO				= 7;
	public const int SOUNDS_DEATH				= 8;
	public const int SOUNDS_BBDOZER				= 9;
	public const int SOUNDS_STAR				= 10;
	public const int SOUNDS_BONUS_PERFECT		= 11;
	public const int SOUNDS_LAST_LIFE			= 12;
	public const int SOUNDS_LEVEL_DONE			= 13;
	public const int SOUNDS_LEVEL_FAILED		= 14;
	public const int SOUNDS_CLICK				= 15;

	// singleton
	public static SoundsManager instance;

	// useful sounds & music
	public AudioClip gameMusic;
	public AudioClip menuMusic;

	/// <summary>
	/// Null until init creates it on a child object named "music"; one source is reused for every
	/// track.
	/// </summary>
	protected AudioSource __musicSrc;

	/// <summary>
	/// Id of the wanted track. Its default of 0 equals MUSIC_MAIN, and MUSIC_NO_MUSIC makes
	/// changeMusic stop without replaying.
	/// </summary>
	protected int __currentMusic;

	protected bool __musicEnable;

	// sounds
	public AudioClip bubbleThrow;
	public AudioClip bubbleGrow;
	public AudioClip bubbleHit;
	public AudioClip bubbleExplode;
	public AudioClip bombeExplode;
	public AudioClip retardementExplode;
	public AudioClip bonus;
	public AudioClip combo;
	public AudioClip death;
	public AudioClip bubbledozer;
	public AudioClip click;
	public AudioClip getstar;
	public AudioClip bonusPerfect;
	public AudioClip lastLife;
	public AudioClip levelDone;
	public AudioClip levelFailed;

	// array of currently played sounds
	protected List<AudioSource> __soundsSrc;

	protected bool __soundsEnable;

	// music general settings
	protected float __currentMaxVolume=1;

	
	void Start()
	{
		instance = this;
		
		__soundsSrc = new List<AudioSource>();
	}

	public void init()
	{
		if( __musicSrc==null )
		{
			GameObject music = new GameObject("music");
			music.transform.parent = gameObject.transform;
			music.transform.localPosition = Vector3.zero;
			
			__musicSrc = music.AddComponent<AudioSource>();
			__musicSrc.loop = true;
			__musicSrc.playOnAwake = false;
			__musicSrc.priority = 0;	// on a un seul son (donc le plus fort)
		}
		
		// Runs after the source exists because useMusic reads __musicSrc.clip.
		update();
	}

	public void useMusic(bool _enable)
	{
		__musicEnable = _enable;
		
		if(__musicSrc.clip!=null)
		{
			if(!_enable)
				__musicSrc.Stop();
			else if(!__musicSrc.isPlaying)
				__musicSrc.Play();
		}
	}

	public void stopMusic()
	{
		if( __musicSrc!=null )
		{
			// Setting the id first means that once the fade-out ends, changeMusic stops the source
			// and restarts nothing.
			__currentMusic = MUSIC_NO_MUSIC;
			changeMusic();
		}
	}

	public void changeMusic()
	{
		if( __musicSrc!=null )
		{
			// Two passes: the first fades to 0 over 0.7s and names changeMusic as its oncomplete
			// callback, so the second call sees volume 0, stops, and plays __currentMusic.
			if( __musicSrc.volume>0 )
			{
				Hashtable args = new Hashtable();
				args.Add("volume",0f);
				args.Add("time",0.7f);
				args.Add("audiosource",__musicSrc);
				args.Add("oncomplete","changeMusic");
				args.Add("oncompletetarget",gameObject);
				
				iTween.AudioTo(__musicSrc.gameObject,args);
			}
			else
			{
				__musicSrc.Stop();
				
				if( __currentMusic!=MUSIC_NO_MUSIC )
					playMusic(__currentMusic);
			}
		}
	}
	
	public void playMusic(int _id, bool _restart = true)
	{
		bool changeNeeded = false;
		
		// do we need to change the current music ?
		if( __currentMusic!=_id )
		{
			// Example: MUSIC_MAIN is playing and playMusic(MUSIC_GAME) is called. The fade starts,
			// __currentMusic becomes 1, and no clip is set yet. After 0.7s changeMusic calls
			// playMusic(1), which now skips this block, selects gameMusic and fades it in to 0.7.
			if( __musicSrc.isPlaying )
			{
				changeMusic();
				changeNeeded = true;
			}
			
			__currentMusic = _id;
		}
	
		if( !changeNeeded )
		{
			// choose the music to play
			switch( __currentMusic )
			{
			case MUSIC_GAME:
				__musicSrc.clip = gameMusic;
				// Game music is capped at 0.7 volume, menu music at 1.
				__currentMaxVolume = 0.7f;
				break;
			
			case MUSIC_MAIN:
				__musicSrc.clip = menuMusic;
				__currentMaxVolume=1;
				break;
				
			default:
				__musicSrc.clip = null;
				break;
			}		

			if( __musicEnable && __musicSrc.clip!=null)
			{
				if( __musicSrc.isPlaying )
				{
					// Asking for the track that is already playing with _restart set fades it out
					// and replays it from the start.
					if( _restart )
						changeMusic();
				}
				else
				{
					// Playback starts silent, then iTween raises the volume over 0.7s to the cap
					// chosen above.
					__musicSrc.Play();
					__musicSrc.volume=0;
					
					Hashtable args = new Hashtable();
					args.Add("volume",__currentMaxVolume);
					args.Add("time",0.7f);
					args.Add("audiosource",__musicSrc);
					
					iTween.AudioTo(__musicSrc.gameObject,args);
				}
			}
		}
	}

	public void useSound(bool _enable)
	{
		__soundsEnable = _enable;
	}
	
	public void playSound(int _id, float _delay = 0)	// optional delay
	{	
		if( __soundsEnable )
		{
			AudioClip clip = null;
			
			// An id with no case leaves clip null, which the overload then ignores.
			switch( _id )
			{
			case SOUNDS_BUBBLE_THROWN:
				clip = bubbleThrow;
				break;
			case SOUNDS_BUBBLE_GROW:
				clip = bubbleGrow;
				break;
			case SOUNDS_BUBBLE_HIT:
				clip = bubbleHit;
				break;
			case SOUNDS_BUBBLE_EXPLODE:
				clip = bubbleExplode;
				break;
			case SOUNDS_BOMBE_EXPLODE:
				clip = bombeExplode;
				break;
			case SOUNDS_BULLE_RETARDEMENT:
				clip = retardementExplode;
				break;
			case SOUNDS_STAR:
				clip = getstar;
				break;
			case SOUNDS_BONUS:
				clip = bonus;
				break;
			case SOUNDS_COMBO:
				clip = combo;
				break;
			case SOUNDS_DEATH:
				clip = death;
				break;
			
			case SOUNDS_BBDOZER:
				clip = bubbledozer;
				break;
				
			case SOUNDS_BONUS_PERFECT:
				clip = bonusPerfect;
				break;
				
			case SOUNDS_LAST_LIFE:
				clip = lastLife;
				break;
			
			case SOUNDS_LEVEL_DONE:
				clip = levelDone;
				break;
			
			case SOUNDS_LEVEL_FAILED:
				clip = levelFailed;
				break;
				
			case SOUNDS_CLICK:
				clip = click;
				break;
			}
			
			playSound(clip, _delay);
		}
	}
	
	public void playSound(AudioClip _clip, float _delay = 0)	// optional delay
	{
		if( _clip!=null && __soundsEnable )
		{
			// Each sound gets its own temporary child AudioSource, so sounds can overlap. The
			// object is destroyed after clip length plus delay, e.g. a 1.2s clip delayed 0.5s is
			// removed at 1.7s.
			GameObject go = new GameObject("sound");
			go.transform.parent = gameObject.transform;
			go.transform.localPosition = Vector3.zero;
			
			AudioSource src = go.AddComponent<AudioSource>();
			src.loop = false;
			src.clip = _clip;
			src.PlayDelayed(_delay);
			
			Destroy(go, _clip.length+_delay);
		}
	}

	public void update()
	{
		SavedInfosManager infos = SavedInfosManager.getInstance();
		
		// A missing setting counts as enabled; a stored value enables only when it is exactly "1".
		useMusic(!infos.hasSetting("music") || infos.getPlayerPrefString("music").Equals("1"));
		useSound(!infos.hasSetting("sounds") || infos.getPlayerPrefString("sounds").Equals("1"));
	}
}
