/*
 * Plays music and sound effects from one persistent object that the menu and game scenes find by
 * name. PlayMusic switches the looping track on the music source. Play maps a SOUND value to a
 * clip and fires it as a one-shot on the effects source, so effects overlap rather than cut each
 * other off.
 */
using UnityEngine;

public enum MUSIC  { MENU   ,  GAME  }
public enum  SOUND  { JUMP, FALL, ATTACK, IMPACT, COUNTER, LAND, THREE, TWO, ONE, FIGHT }
public class SoundManager : MonoBehaviour {

	public AudioClip music_menu;
    public AudioClip music_game;
	public AudioClip jump;
    public AudioClip fall;
    public AudioClip attack;
    public AudioClip impact;
    public AudioClip counter1;
    public AudioClip counter2;
    public AudioClip counter3;
    public AudioClip counter4;
    public AudioClip land;
    public AudioClip cd_three;
    public AudioClip cd_two;
    public AudioClip cd_one;
    public AudioClip cd_fight;

	public AudioSource sourceMusic;
	public AudioSource sourceFX;

	// Use this for initialization
	void Start () {
		DontDestroyOnLoad (this.gameObject);
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void PlayMusic(MUSIC id){
		float lastTime;
		// Game music starts from the position the previous track had reached, minus 0.01 s. The
		// menu track starts from its beginning.
		lastTime = this.sourceMusic.time - 0.01f;
		this.sourceMusic.Stop ();

		switch (id) {
		case (MUSIC.MENU):
			this.sourceMusic.loop = true;
			this.sourceMusic.clip = this.music_menu;
			this.sourceMusic.Play();
			break;
		case (MUSIC.GAME):
			this.sourceMusic.loop = true;
			this.sourceMusic.clip = this.music_game;
			this.sourceMusic.time = lastTime;
			this.sourceMusic.Play();
			break;
		}
	}

	public void StopMusic(){
		this.sourceMusic.Stop ();
	}


	public void Play(SOUND sound){
        AudioClip chosen;
		switch (sound) {
		case SOUND.JUMP:
			chosen  =  jump;
			break;
        case SOUND.FALL:
            chosen  =  fall;
            break;
        case SOUND.ATTACK:
            chosen  =  attack;
            break;
        case SOUND.IMPACT:
            chosen  =  impact;
            break;
        case SOUND.COUNTER:
            // COUNTER picks one of four clips, each with a quarter of a uniform roll. Example: 0.6
            // falls in the band above 0.50 and at most 0.75, so it picks counter2.
            float roll  =  UnityEngine.Random.value;
            if(  roll  >  .75  )
                chosen  =  counter1;
            else if(  roll  >  .50  )
                chosen  =  counter2;
            else if(  roll  >  .25  )
                chosen  =  counter3;
            else
                chosen  =  counter4;
            break;
        case SOUND.THREE:
            chosen  =  cd_three;
            break;
        case SOUND.TWO:
            chosen  =  cd_two;
            break;
        case SOUND.ONE:
            chosen  =  cd_one;
            break;
        case SOUND.FIGHT:
            chosen  =  cd_fight;
            break;
        // LAND, and any value not listed above, plays the land clip.
        default:
            chosen  =  land;
            break;
		}

		this.sourceFX.PlayOneShot (chosen);
	}

}
