/*
 * Keeps one join flag per player seat. It clears all four flags on start, keeps its object across
 * scene loads, then opens the Menu scene.
 */
using  UnityEngine;

public class  ActivePlayers  :  MonoBehaviour  
{
    public    bool  player1  ;
    public    bool  player2  ;
    public    bool  player3  ;
    public    bool  player4  ;


    void    Start  (   )     
    {
        // detect initial values
        this.player1  =    false  ;
        this.player2  =    false  ;
        this.player3  =    false  ;
        this.player4  =    false  ;
        
        // set persisent obj
        DontDestroyOnLoad  (   this.gameObject  )  ;
        Application.LoadLevel(   "Menu"   )  ;
    }
}
