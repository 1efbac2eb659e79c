/*
 * Runs the join screen. Pressing a player's jump button marks that seat in the shared
 * ActivePlayers object, and once two or more seats have joined, a spoken three-two-one countdown
 * plays before the Game scene loads. Start resets the shared flags, starts menu music through the
 * persistent SoundManager, and shows the four buttons and the logo. Update polls input every frame
 * and hands off to countDown, which advances its own timer. Objects named ActivePlayers and
 * SoundManager must already exist when Start runs, because Find is used to reach them.
 */
using UnityEngine;

public class MenuManager : MonoBehaviour {

    /// <summary>
    /// Persistent seat flags that the game scene reads later. They are reset in Start, so coming
    /// back to the menu starts with nobody joined.
    /// </summary>
    ActivePlayers activePlayers;
    /// <summary>
    /// Seats joined during this visit to the menu. Each seat adds one at most once, because its
    /// flag in activePlayers guards it.
    /// </summary>
    int numPlayers;
    SoundManager soundManager;

    GameObject logo;
    GameObject btn_player1;
    GameObject btn_player2;
    GameObject btn_player3;
    GameObject btn_player4;
    /// <summary>
    /// Seconds spent in countDown. It only grows on frames where two or more players have joined.
    /// </summary>
    float timer;
    /// <summary>
    /// Each said flag makes its countdown word play once instead of on every frame.
    /// </summary>
    bool saidThree;
    bool saidTwo;
    bool saidOne;

    void Start()
    {
        // init
        numPlayers       =  0;
        timer            =  0;
        saidThree        =  false;
        saidTwo          =  false;
        saidOne          =  false;

        // get reference to persistant objects
        activePlayers    =     GameObject.Find ( "ActivePlayers"   ).GetComponent < ActivePlayers >( );
        activePlayers.player1  =  false;
        activePlayers.player2  =  false;
        activePlayers.player3  =  false;
        activePlayers.player4  =  false;

        soundManager     =     GameObject.Find ( "SoundManager"     ).GetComponent < SoundManager >( );
        soundManager.PlayMusic ( MUSIC.MENU );

        // get ref to scene objects
        logo                  =   this.transform.FindChild ( "Logo"    ).gameObject;
        btn_player1           =   this.transform.FindChild ( "Player1" ).gameObject;
        btn_player2           =   this.transform.FindChild ( "Player2" ).gameObject;
        btn_player3           =   this.transform.FindChild ( "Player3" ).gameObject;
        btn_player4           =   this.transform.FindChild ( "Player4" ).gameObject;

        // turn sprites on
        btn_player1.SetActive (  true  );
        btn_player2.SetActive (  true  );
        btn_player3.SetActive (  true  );
        btn_player4.SetActive (  true  );
        // slide in animations
        btn_player1.GetComponent < Animation > (  ).Play ( "PlayerButtonFadeIn" );
        btn_player2.GetComponent < Animation > (  ).Play ( "PlayerButtonFadeIn" );
        btn_player3.GetComponent < Animation > (  ).Play ( "PlayerButtonFadeIn" );
        btn_player4.GetComponent < Animation > (  ).Play ( "PlayerButtonFadeIn" );

        // logo
        logo.SetActive        (  true  );
    }

    /// <summary>
    /// Each branch fires only on the frame a button goes down, and only while that seat is still
    /// false. A second press by the same player therefore plays nothing and leaves numPlayers
    /// unchanged.
    /// </summary>
    void Update()
    {
        // assigning player IDs and counting them
        if  ( Input.GetButtonDown ( "P1_jump" )  &&  !activePlayers.player1 ) {
            btn_player1.GetComponent < Animation > (  ).Play (  "PlayerButtonActive"  ,   PlayMode.StopAll  );
            soundManager.Play ( SOUND.COUNTER );
            activePlayers.player1  =  true;
            numPlayers++;
        }
        if  ( Input.GetButtonDown ( "P2_jump" )  &&  !activePlayers.player2 ) {
            btn_player2.GetComponent < Animation > (  ).Play (  "PlayerButtonActive"  );
            soundManager.Play ( SOUND.COUNTER );
            activePlayers.player2  =  true;
            numPlayers++;
        }
        if  ( Input.GetButtonDown ( "P3_jump" )  &&  !activePlayers.player3 ) {
            btn_player3.GetComponent < Animation > (  ).Play (  "PlayerButtonActive"  );
            soundManager.Play ( SOUND.COUNTER );
            activePlayers.player3  =  true;
            numPlayers++;
        }
        if  ( Input.GetButtonDown ( "P4_jump" )  &&  !activePlayers.player4 ) {
            btn_player4.GetComponent < Animation > (  ).Play (  "PlayerButtonActive"  );
            soundManager.Play ( SOUND.COUNTER );
            activePlayers.player4  =  true;
            numPlayers++;
        }

        // enough players? starting...
        if  (   numPlayers  >=  2   )  {
            // From the frame the second player joins, countDown runs on every frame. Later joins
            // still count, because the checks above keep running during the countdown.
            countDown (  );
        }
    }

    void  countDown (  )   {
        // Example at 60 frames per second: THREE plays on the first countdown frame, TWO once
        // timer passes 1 s (about frame 61), ONE past 2 s, and the Game scene loads past 3 s.
        timer  +=  Time.deltaTime;

        if(  !saidThree  )  {
            soundManager.Play ( SOUND.THREE   );
            saidThree = true;
        }
        if(  !saidTwo  &&   timer  >  1  )  {
            soundManager.Play ( SOUND.TWO     );
            saidTwo   = true;
        }
        if(  !saidOne  &&   timer  >  2  )  {
            soundManager.Play ( SOUND.ONE     );
            saidOne   = true;
        }

        if(   timer  >  3   )  {
            Application.LoadLevel("Game");
        }
    } 
}
