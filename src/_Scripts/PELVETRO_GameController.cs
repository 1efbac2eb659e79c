/*
 * Sets up and referees a match. Start enables only the player objects whose seats are marked in
 * the shared ActivePlayers flags, gives each one the sound manager and this controller as its
 * enemy source, and starts game music. Each frame, Update removes any player below y = -50 and
 * returns to the Menu scene once one or no players remain. Players fetch their targets through
 * getEnemies, so a removed player is left out of every later enemy list.
 */
using  UnityEngine;
using  System.Collections.Generic;

/// <summary>
/// Lets a player ask for everyone it may hit without knowing how the match stores its players.
/// </summary>
public  interface  PELVETRO_EnemyProvider  {
    List < PELVETRO_PlayerController >  getEnemies (  PELVETRO_PlayerController me  );
}

public class PELVETRO_GameController : MonoBehaviour, PELVETRO_EnemyProvider {

    public  GameObject player_1;
    public  GameObject player_2;
    public  GameObject player_3;
    public  GameObject player_4;

    PELVETRO_PlayerController[] active_players;
    ActivePlayers activePlayerManager;
    SoundManager soundManager;

    void Start (  )  {
        activePlayerManager = GameObject.Find ( "ActivePlayers" ).GetComponent < ActivePlayers >( );
        soundManager = GameObject.Find ( "SoundManager" ).GetComponent < SoundManager >( );
        soundManager.PlayMusic ( MUSIC.GAME );

        // Four slots indexed by seat. Unjoined and removed seats stay null, and every loop in this
        // class skips the nulls.
        active_players  =  new  PELVETRO_PlayerController [ 4 ];

        if  (   activePlayerManager.player1   )  active_players [ 0 ]  =  player_1.GetComponent < PELVETRO_PlayerController > (  );
        player_1.SetActive  (   activePlayerManager.player1   )  ;
        if  (   activePlayerManager.player2   )  active_players [ 1 ]  =  player_2.GetComponent < PELVETRO_PlayerController > (  );
        player_2.SetActive  (   activePlayerManager.player2   )  ;
        if  (   activePlayerManager.player3   )  active_players [ 2 ]  =  player_3.GetComponent < PELVETRO_PlayerController > (  );
        player_3.SetActive  (   activePlayerManager.player3   )  ;
        if  (   activePlayerManager.player4   )  active_players [ 3 ]  =  player_4.GetComponent < PELVETRO_PlayerController > (  );
        player_4.SetActive  (   activePlayerManager.player4   )  ;

        foreach ( PELVETRO_PlayerController p in  active_players )  {
            if ( p != null )  {
                p.enemy_provider = this;
                p.soundManager = soundManager;
            }
        }
    }

    void Update (  )  {
        int numPlayers  =  0;
        foreach ( PELVETRO_PlayerController p in  active_players )  {
            if( p == null ) continue;  // player not active
            // kill player if he fell out of the world
            if(  p.gameObject.transform.position.y  <  -50f  )  {
                // A fallen player is removed and not counted, so the check after the loop sees
                // only the players still in play.
                kill_player ( p );
                soundManager.Play ( SOUND.FALL );
            }
            else numPlayers++;
        }

        // One survivor ends the match. So does none at all, which happens when the last two
        // players fall on the same frame.
        if(  numPlayers  <=  1  ) finish (  );  // can't end the match during the loop or else we crash itterator
    }


    void  finish (  )  {
        Application.LoadLevel("Menu");
    }

    void  kill_player ( PELVETRO_PlayerController  player  )  {
        for ( int i  =  0  ;  i  <  active_players.Length  ;  i++ )  {
            PELVETRO_PlayerController player_iter  =  active_players [ i ];
            if ( player_iter  ==  player )  {
                // Clearing the slot drops this player from enemy lists and from Update's count on
                // later frames.
                active_players [ i ] =  null;
                player_iter.gameObject.SetActive ( false );
                player_iter.shadow.SetActive ( false );
            }
        }
    }

    public  List < PELVETRO_PlayerController>  getEnemies (   PELVETRO_PlayerController me   )     {
        List  < PELVETRO_PlayerController >  _return  =  new  List  < PELVETRO_PlayerController > (   );
        foreach ( PELVETRO_PlayerController p in  active_players )  {
            // Compares by reference with the caller, so a player is never in its own target list.
            if (   p!= null   &&   p != me   )  _return.Add (  p  );
        }
        return  _return;
    }

}
