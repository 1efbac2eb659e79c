/*
 * Plays flipbook animations by switching child objects on and off. Each clip is an array of step
 * objects with a duration per step, and one step is shown at a time. play picks a clip, resets the
 * play head and shows step 0. Update advances the play head by frame time, wraps it when looping,
 * and swaps the visible step when the computed frame changes. A clip's steps must be non-empty,
 * and durations needs at least as many entries as steps.
 */
using  UnityEngine  ;
using  System  ;

public  enum  PELVETRO_Animation_Name {
    STAND     ,
    WALK      ,
    JUMP      ,
    DOUBLE_JUMP,
    FALL      ,
    ATTACK    ,
    COMBO_ATTACK,
    DAMAGE, 
}

[Serializable]
public  class  PELVETRO_Animation_Data  {
    /// <summary>
    /// durations[i] is how long steps[i] stays visible, measured in the same seconds as play_head.
    /// </summary>
    public  GameObject[] steps;
    public  double[] durations;
}

public  class  PELVETRO_Animation  :  MonoBehaviour  {


    public  PELVETRO_Animation_Data anim_stand;
    public  PELVETRO_Animation_Data anim_walk;
    public  PELVETRO_Animation_Data anim_jump;
    public  PELVETRO_Animation_Data anim_double_jump;
    public  PELVETRO_Animation_Data anim_fall;
    public  PELVETRO_Animation_Data anim_attack;
    public  PELVETRO_Animation_Data anim_combo;
    public  PELVETRO_Animation_Data anim_damage;

    PELVETRO_Animation_Data current_anim;
    PELVETRO_Animation_Name current_name;
    double      current_duration_total;
    int         current_frame;
    double      play_head;
    bool      loop;

    void  Start (  )  {
        play ( PELVETRO_Animation_Name.STAND, true );
    }

    void  Update (  )  {
        play_head  +=  Time.deltaTime;
        // Looping wraps the time into one cycle. Example: with a total of 0.9 s, a play_head of
        // 1.0 becomes 0.1, which is back on step 0. A non-looping clip keeps counting, so it
        // settles on its last step.
        if(  loop  )  play_head  %=  current_duration_total;

        int tmp_frame = compute_current_frame (  );
        // if new frame, swap
        if(  tmp_frame  !=  current_frame  )  {
            current_anim.steps [ current_frame ].SetActive ( false );
            current_frame  =  tmp_frame;
            current_anim.steps [ current_frame ].SetActive ( true );
        }
    }


    /// <summary>
    /// First hides the step shown by the previous clip, before current_anim is replaced. On the
    /// first call there is nothing to hide.
    /// </summary>
    public  void  play (  PELVETRO_Animation_Name animation_name ,  bool loop  )  {
        //turn current frame off
        if(  current_anim != null  )
        current_anim.steps [ current_frame ].SetActive ( false );

        switch  (  animation_name  )  {
            case  PELVETRO_Animation_Name.STAND      : current_anim  =  anim_stand      ;  break;
            case  PELVETRO_Animation_Name.WALK       : current_anim  =  anim_walk       ;  break;
            case  PELVETRO_Animation_Name.JUMP       : current_anim  =  anim_jump       ;  break;
            case  PELVETRO_Animation_Name.DOUBLE_JUMP: current_anim  =  anim_double_jump;  break;
            case  PELVETRO_Animation_Name.FALL       : current_anim  =  anim_fall       ;  break;
            case  PELVETRO_Animation_Name.ATTACK     : current_anim  =  anim_attack     ;  break;
            case  PELVETRO_Animation_Name.COMBO_ATTACK  :   current_anim  =  anim_combo;  break;
            case  PELVETRO_Animation_Name.DAMAGE        :   current_anim  =  anim_damage;  break;
            // Any other value falls back to the stand clip.
            default  : current_anim  =  anim_stand      ;  break;
        }
        
        // init all fields
        current_name  =  animation_name;
        current_duration_total  =  compute_total_duration (  );
        current_frame  =  0;
        play_head  =  0;
        this.loop  =  loop;
        
        // turn current frame on
        current_anim.steps [ current_frame ].SetActive ( true );
    }

    int  compute_current_frame (  )   {
        double sum  =  0;
        int i  =  0;
        // Adds up durations and stops at the first step whose end time is past play_head. The last
        // step is never tested, so any later time lands on it. Example: durations 0.2, 0.3, 0.4
        // with play_head 0.35 give sums 0.2, then 0.5, so the result is step 1.
        for(  ;  i  <  (  current_anim.steps.Length  -  1  )  ;  i++  )  {
            sum  +=  current_anim.durations [ i ];
            if(  sum  >  play_head  )  break;
        }
        return  i;
    }
    
    double  compute_total_duration (  )  {
        double _return  =  0;
        for(  int i  =  0  ;  i  <  current_anim.steps.Length  ;  i++  )  {
            _return  +=  current_anim.durations [ i ];
        }
        return  _return;
    }
}
