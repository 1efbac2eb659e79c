/*
 * Drives one fighter as a small state machine. Each frame, Update reads that player's axes and
 * buttons. move then integrates velocity with acceleration, friction and gravity, and snaps the
 * player to ground found by a downward raycast. combat then damages enemies inside an arc in front
 * of the player. Every state change goes through setState, which asks canGoToState for permission,
 * resets time_in_state and starts the matching PELVETRO_Animation clip. The game controller
 * assigns enemy_provider and soundManager, and both must be set before the first Update.
 */
using  UnityEngine  ;
using  System       ;

/// <summary>
/// Fighter states. time_in_state measures how long the current one has lasted, and most timing
/// rules compare against it.
/// </summary>
enum  PlayerState  {
    STAND       ,
    WALK        ,
    ATTACK      ,
    COMBO_ATTACK,
    JUMP        ,
    DOUBLE_JUMP ,
    FALL        ,
    DAMAGE,
}

public  class  PELVETRO_PlayerController  :  MonoBehaviour  {
    // movement constants
    public  float ACCELERATION         = 200;
    public  float AIR_ACCELERATION     =  50;
    public  float GROUND_FRICTION      =  80;
    public  float GROUND_FRICTION_ATTACK = 55;
    public  float AIR_FRICTION         =  20;
    public  float GRAVITY              =  50;
    public  float MAX_VELOCITY         =  20;

    public  float JUMP_FORCE           =  25;
    public  float JUMP_H_FORCE         =   8;

    public  float DAMAGE_RECOIL        =  20;

    /// <summary>
    /// Seconds from entering ATTACK. Hits land between HIT_TIME and TO_COMBO_TIME, a combo can
    /// start between TO_COMBO_TIME and STATE_TIME, and other states open after STATE_TIME.
    /// </summary>
    public  float ATTACK_STATE_TIME    = .55f;
    public  float ATTACK_TO_COMBO_TIME = .30f;
    public  float ATTACK_HIT_TIME      = .20f;
    /// <summary>
    /// ATTACK_REACH is distance on the ground plane. ATTACK_REACH_V limits how far above this
    /// player a target's position may be.
    /// </summary>
    public  float ATTACK_REACH         =   3f;
    public  float ATTACK_REACH_V       =   7f;

    public  float COMBO_ATTACK_STATE_TIME  = .6f;
    public  float COMBO_ATTACK_HIT_TIME    = .16f;
    public  float COMBO_DASH               =  20f;

    public  float DAMAGE_STATE_TIME        = 1f;
    
    // prefab references
    public  string    player_ID            ;
    public  GameObject    shadow           ;

    public  PELVETRO_EnemyProvider enemy_provider;
    public  SoundManager soundManager ;


    // internals
    PlayerState current_state  =  PlayerState.STAND;
    PELVETRO_Animation animation_component;
    /// <summary>
    /// Persists across frames. move integrates it, and take_damage and the combo dash overwrite or
    /// add to it.
    /// </summary>
    Vector3   velocity         =  new  Vector3 (  );
    bool      hasDoubleJumped     ;
    bool      isGrounded       =  true;
    float     time_in_state       ;
    /// <summary>
    /// Starts far in the past, so canMove and the DAMAGE check treat a new player as not recently
    /// hit.
    /// </summary>
    float     last_damage      =  -1000;
    /// <summary>
    /// Makes the swing sound play once per attack. setState clears it whenever an attack or combo
    /// starts.
    /// </summary>
    bool      hasHit              ;
    /// <summary>
    /// Hits taken so far. Each one raises the recoil of the next.
    /// </summary>
    int       hits             =   0 ;
//------------------------------------------------------------------------------------------

    void  Start (  )  {
        animation_component  =  this.GetComponent < PELVETRO_Animation > (  );
    }

    /// <summary>
    /// The shadow is a separate object, so it is hidden and shown together with this one.
    /// </summary>
    void OnDisable() { shadow.SetActive(false); }
    void OnEnable() { shadow.SetActive(true); }

//------------------------------------------------------------------------------------------------------

    void  Update (  )  {
        // Jump and attack are single-frame presses, while the axes are read every frame.
        // Substring(0,1) needs a non-empty player_ID. The ID _lol requests a jump on every frame
        // and _attack requests an attack on every frame.
        time_in_state  +=  Time.deltaTime;
    
        float x_delta  =  0;
        float y_delta  =  0;
        bool  jump     = false;
        bool  attack   = false;
        
        // input control
        if  ( player_ID.Substring ( 0,1 )  != "_"  )  {  // if ID does not start with an _, ie, a valid 'player'
            x_delta  =  Input.GetAxis ( player_ID + "_X"  );
            y_delta  =  Input.GetAxis ( player_ID + "_Y"  );
            jump     =  Input.GetButtonDown ( player_ID + "_jump"   );
            attack   =  Input.GetButtonDown ( player_ID + "_attack" );
        }
        else if ( player_ID == "_lol" )
            jump    =  true;
        else if ( player_ID == "_attack" )
            attack  =  true;

        //process input
        move (  x_delta , y_delta , jump  );
        // combat runs after move, so it sees any state that move set on this frame.
        combat (  attack  );
    }

    void  combat (  bool cmd_attack  )  {
        // Pressing attack during ATTACK asks for a combo, which setState allows only between
        // ATTACK_TO_COMBO_TIME and ATTACK_STATE_TIME. With defaults, a press at 0.4 s combos, a
        // press at 0.1 s is refused and the swing continues, and a press at 0.6 s starts a fresh
        // attack.
        if(  cmd_attack  )  {
            if(  current_state  ==  PlayerState.ATTACK && time_in_state < ATTACK_STATE_TIME  )
                setState (   PlayerState.COMBO_ATTACK   ) ;
            else
                setState (   PlayerState.ATTACK         ) ;
        }

        // check if hit an enemy
        if(   current_state  == PlayerState.ATTACK   ) {
            // The hit test repeats on every frame of the window, 0.2 to 0.3 s with defaults. A
            // target already hit refuses further DAMAGE through its own canGoToState until
            // DAMAGE_STATE_TIME has passed.
            if(  time_in_state > ATTACK_HIT_TIME  &&  time_in_state < ATTACK_TO_COMBO_TIME  ) {
                foreach ( PELVETRO_PlayerController enemy in  enemy_provider.getEnemies ( this ) )  {
                    // first, check distance
                    Vector3 other_pos  =  enemy.gameObject.transform.position  -  this.transform.position;
                    Vector2 other_dist  =  new Vector2 ( other_pos.x , other_pos.z );
                    // The target must be within ATTACK_REACH on the ground plane and less than
                    // ATTACK_REACH_V above this player. There is no limit below.
                    if( other_dist.magnitude  <  ATTACK_REACH  &&  other_pos.y  <  ATTACK_REACH_V ) {
                        other_dist.Normalize (  );                   // normalize to use as vector
                        Vector2 forward_dir  =   new Vector2 (  this.transform.forward.x , this.transform.forward.z  ).normalized;   // forward should always be normal, but just in case
                        // The dot product of two unit vectors is the cosine of the angle between
                        // them, so Acos gives 0 to pi. If both positions coincide on the plane,
                        // Normalize leaves a zero vector, the dot is 0, and the angle is pi/2.
                        float angle  =  Mathf.Acos (  Vector2.Dot ( other_dist , forward_dir )  );     // compute angle between the attack and the enemy. Take only the angle. Very inefficient, quaternion would be better.
                        // 2.0943951 radians is 120 degrees on either side of forward, a 240-degree
                        // arc in total.
                        if(   angle  <  2.0943951f    )  // x < 120 degrees --in radians-- 
                            enemy.take_damage ( this.transform.forward );
                    }
                }
            }
            // The swing sound plays on the first frame in ATTACK, before the hit window opens.
            if ( !hasHit )  soundManager.Play ( SOUND.ATTACK );
            hasHit  =  true;
        }
        // check if combo hit an enemy
        if(   current_state  == PlayerState.COMBO_ATTACK   ) {
            // The combo tests for hits on every frame of its whole duration, but in a narrower
            // arc.
            if(  time_in_state  <  COMBO_ATTACK_STATE_TIME  )  {
                foreach ( PELVETRO_PlayerController enemy in  enemy_provider.getEnemies ( this ) )  {
                    // first, check distance
                    Vector3 other_pos  =  enemy.gameObject.transform.position  -  this.transform.position;
                    Vector2 other_dist  =  new Vector2 ( other_pos.x , other_pos.z );
                    if( other_dist.magnitude  <  ATTACK_REACH  &&  other_pos.y  <  ATTACK_REACH_V ) {
                        other_dist.Normalize (  );                   // normalize to use as vector
                        Vector2 forward_dir  =   new Vector2 (  this.transform.forward.x , this.transform.forward.z  ).normalized;   // forward should always be normal, but just in case
                        float angle  =  Mathf.Acos (  Vector2.Dot ( other_dist , forward_dir )  );     // compute angle between the attack and the enemy. Take only the angle. Very inefficient, quaternion would be better.
                        // 0.78539816 radians is 45 degrees on either side of forward, a 90-degree
                        // arc.
                        if(   angle  <  0.78539816f  )  // x < 45 degrees --in radians-- 
                            enemy.take_damage ( this.transform.forward );
                    }
                }
            }
            if ( !hasHit )  soundManager.Play ( SOUND.ATTACK );
            hasHit  =  true;
        }
    }

    /// <summary>
    /// Knockback applies only if canGoToState accepts DAMAGE. For example, it is refused during the
    /// first ATTACK_TO_COMBO_TIME of an attack and within DAMAGE_STATE_TIME of the previous hit.
    /// Horizontal velocity is replaced rather than added to, and vertical speed is set to zero.
    /// </summary>
    public  void  take_damage (  Vector3 incoming   )  {
        if(  setState (  PlayerState.DAMAGE  )  ) {
            // we successfully went into damage state.
            soundManager.Play ( SOUND.IMPACT );
            Vector3 impulse         =  (   incoming.normalized   *   getDamageRecoil (  )    );
            velocity.Set (  impulse.x   ,   0     ,   impulse.z  );
            hits++;
        }
    }

    /// <summary>
    /// Each earlier hit adds 20 percent of the base value. With defaults that gives 20 on the first
    /// hit, 24 on the second and 28 on the third, because hits is incremented after this is read.
    /// </summary>
    float getDamageRecoil (  )  {
        return  DAMAGE_RECOIL   *    (   1f    +   hits * .20f    )   ;
    }

    void  move (  float x_delta  ,  float y_delta  ,  bool cmd_jump  )  {
        // jump
        if(  cmd_jump  )  {
            // On the ground a jump request asks for JUMP. In the air it asks for DOUBLE_JUMP,
            // except in DAMAGE, where a plain JUMP is always permitted. canGoToState decides
            // whether either request succeeds.
            bool jumped  =  false;

            if(  !isGrounded  ) {                           // already in the air:
                if(  current_state  ==  PlayerState.DAMAGE  )  // allways jump if getting hit
                    jumped  =  setState (  PlayerState.JUMP  )   ;
                else
                    jumped  =  setState (  PlayerState.DOUBLE_JUMP  )  ;  // otherwise, double jump
            } 
            else                                          // not in the air
                jumped  =  setState (  PlayerState.JUMP  )  ;

            if(  jumped  )  {
                // Vertical speed is set outright, and JUMP_H_FORCE is added along the stick
                // direction. With no stick input, Normalize leaves a zero vector, so the jump goes
                // straight up.
                velocity.y     = JUMP_FORCE;
                // add lateral movement to jump -- would be even better with finer control.
                Vector3 jump_h =  new Vector3 ( x_delta, 0, y_delta );
                jump_h.Normalize (  )   ;
                jump_h        *=  JUMP_H_FORCE;
                velocity      += jump_h;
            }
        }

        // compute movement
        if(  isGrounded  )  {
            // accelerate on x and z
            Vector3 velocity_delta  =  new  Vector3 (  );
            // Ground acceleration needs the full speed under MAX_VELOCITY, and canMove must report
            // no attack, combo or damage lock, including for DAMAGE_STATE_TIME after the last hit.
            if(  canMove (  )  && velocity.magnitude  <  MAX_VELOCITY  )  {
                velocity_delta.Set ( x_delta , 0 , y_delta );
                velocity_delta.Normalize();
                velocity_delta *= ACCELERATION; 
            }

            // friction (good enough)
            if(  velocity.magnitude  <  1  )  {  // if very slow
                if(  velocity_delta.magnitude  ==  0  )   // if not trying to accelerate : full stop.
                    velocity.Set  ( 0 , 0 , 0 );
            } else { // medium speed: add friction.
                // Friction is weaker during attacks and combos: 55 against 80 by default. Example
                // at 60 fps with full stick: the first frame from rest adds 200/60, about 3.3.
                // After that the net gain is 120 per second, until speed reaches 20 and
                // acceleration stops.
                float friction    =  current_state  !=  PlayerState.ATTACK  &&  current_state != PlayerState.COMBO_ATTACK ? GROUND_FRICTION : GROUND_FRICTION_ATTACK;
                velocity_delta   +=  velocity.normalized  *  -friction;
            }
            
            // compute
            velocity             +=  velocity_delta * Time.deltaTime;

            // change state
            if ( x_delta != 0 || y_delta != 0  ) setState ( PlayerState.WALK  );
            else if ( velocity.magnitude < 1f ) setState ( PlayerState.STAND );
        } else {  // in the air
            // add accel
            Vector3 velocity_delta  =  new Vector3 (  );
            // In the air only horizontal speed is capped. Air friction opposes the full velocity,
            // including its vertical part, on top of GRAVITY.
            if (  canMove() && new Vector2 ( velocity.x,velocity.z ).magnitude  <  MAX_VELOCITY )  {
                velocity_delta.Set ( x_delta , 0 , y_delta );
                velocity_delta.Normalize();
                velocity_delta *= AIR_ACCELERATION;
            }
            // friction
            velocity_delta += velocity.normalized  *  -AIR_FRICTION;
            // gravity
            velocity_delta.y -= GRAVITY;
            // compute
            velocity  +=  velocity_delta  *   Time.deltaTime;

            //switch to falling if we changed direction
            if(  velocity.y  <=  0  )  {
                // Requests FALL once upward motion ends. The request is refused from FALL itself,
                // ATTACK, COMBO_ATTACK and DAMAGE, so those states carry on while airborne.
                setState (  PlayerState.FALL  );
            }
        }

        // apply motion
        transform.Translate (  velocity  *   Time.deltaTime  ,  Space.World  );

        //apply height restriction
        RaycastHit ray;
        // The ray starts 1 unit above the player's position, reaches 2 units down and only tests
        // layer 8. Ground therefore counts as found anywhere from 1 unit above to 1 unit below the
        // position.
        bool hit  =  Physics.Raycast (  new Vector3 ( transform.position.x , transform.position.y +1f , transform.position.z ) , Vector3.down , out ray , 2 , 1<<8 );
        if(  velocity.y  <   0  &&   hit  ==  true  )  {
            // Runs only while moving down. It moves the player down by ray.distance - 1 onto the
            // surface. Example: a distance of 1.4 means the ground is 0.4 below, so the player
            // moves down by 0.4.
            transform.Translate (  new Vector3 (  0 , -(ray.distance - 1) , 0  )   ,   Space.World  );
            velocity.y  =  0;

            //state properties
            isGrounded  =  true;
            hasDoubleJumped = false;

            soundManager.Play ( SOUND.LAND );
        }
        
        // if not hit
        if(  hit == false  )  {
            // Losing the ground switches move to its air branch on the next frame. State itself is
            // left to the FALL request there.
            isGrounded  =  false;
        }

        // turn animation
        if(  velocity.magnitude  >  1f  ) {
            // compute rounded dir
            Vector3 new_dir  =  velocity.normalized;
            // Facing snaps to a multiple of 30 degrees. Example: a heading of 40 degrees leaves a
            // remainder of 10, which is below half a step, so the facing becomes 30 degrees.
            float angle      =  Mathf.Atan2 ( new_dir.z , new_dir.x );
            float step       =  30 * Mathf.Deg2Rad;
            bool  round_up   =  (  angle % step  >  step / 2  );
            angle           -=  angle % step;
            if(  round_up  )  angle  +=  step;
            new_dir.Set ( Mathf.Cos ( angle ) , 0 , Mathf.Sin ( angle ) );
            
            // if in damage state, go the other way
            if(  current_state  ==   PlayerState.DAMAGE  )  {
                // During knockback the player faces against its sliding direction, which points
                // back along the attacker's forward vector.
                new_dir  =  new_dir  *  -1; 
            }
            // set forward value
            transform.forward  =   new_dir;
        }

        // update shadow
        shadow.transform.position  =  new Vector3 ( transform.position.x  ,  0.1f  ,  transform.position.z  );
    }

    /// <summary>
    /// Gates steering acceleration only. Jumps do not consult it.
    /// </summary>
    bool  canMove (  )  {
        switch(  current_state  )  {
            case  PlayerState.ATTACK       :  return  false;
            case  PlayerState.COMBO_ATTACK :  return  false;
            case  PlayerState.DAMAGE       :  return  false;
            default                        :  return  Time.time - last_damage  >  DAMAGE_STATE_TIME;
        }
    }

    // if returns false, the state wasn't successfully set. If returns true, the state is the requested one.
    bool  setState ( PlayerState  requested_state  )  {
        // validate requested state
        if(  canGoToState ( requested_state )  )  {
            
            // An accepted change restarts time_in_state and the clip. Repeat requests such as WALK
            // while walking are refused by canGoToState, so a looping clip keeps running across
            // frames.
            current_state  =  requested_state;
            time_in_state  =  0;
            Debug.Log ( current_state );
            switch(  current_state  )  {
                case  PlayerState.STAND  :           animation_component.play (  PELVETRO_Animation_Name.STAND       ,   true   );  break;
                case  PlayerState.WALK   :           animation_component.play (  PELVETRO_Animation_Name.WALK        ,   true   );  break;
                case  PlayerState.JUMP   :           animation_component.play (  PELVETRO_Animation_Name.JUMP        ,   false  );  
                                                        soundManager.Play (  SOUND.JUMP   );
                                                        // Clearing isGrounded makes the same move call take
                                                        // the air branch. The later raycast does not set it
                                                        // again while rising.
                                                        isGrounded = false;  break;
                case  PlayerState.DOUBLE_JUMP :      animation_component.play (  PELVETRO_Animation_Name.DOUBLE_JUMP ,   false  );  
                                                        soundManager.Play (  SOUND.JUMP   );
                                                        hasDoubleJumped =  true;  break;
                case  PlayerState.FALL   :           animation_component.play (  PELVETRO_Animation_Name.FALL        ,   false  );  break;
                case  PlayerState.ATTACK :           animation_component.play (  PELVETRO_Animation_Name.ATTACK      ,   false  );
                                                        hasHit  =  false;  break;
                case  PlayerState.COMBO_ATTACK :     animation_component.play (  PELVETRO_Animation_Name.COMBO_ATTACK,  false  );
                                                        hasHit  =  false;
                                                        // Adds a dash along the facing direction on top of
                                                        // the current velocity, 20 units per second by
                                                        // default.
                                                        velocity  +=  transform.forward.normalized  *   COMBO_DASH;
                                                        break;
                case  PlayerState.DAMAGE :           animation_component.play (  PELVETRO_Animation_Name.DAMAGE      , false  );
                                                        // This timestamp feeds canMove and the check on
                                                        // re-entering DAMAGE.
                                                        last_damage  =  Time.time;  break;
            }
            return  true;
        }
        return  false;
    }

    bool  canGoToState (  PlayerState requested_state  )  {
        // DAMAGE depends only on timing. During ATTACK it is allowed only after
        // ATTACK_TO_COMBO_TIME, during COMBO_ATTACK only after COMBO_ATTACK_HIT_TIME, and
        // otherwise only once DAMAGE_STATE_TIME has passed since the last hit.
        if(  requested_state  ==  PlayerState.DAMAGE  )  {
            switch(  current_state  )  {
                case  PlayerState.ATTACK      : return time_in_state   >  ATTACK_TO_COMBO_TIME                ;
                case  PlayerState.COMBO_ATTACK: return time_in_state   >  COMBO_ATTACK_HIT_TIME               ;
                default                       : return Time.time - last_damage  >  DAMAGE_STATE_TIME           ;
            }
        } else {
            // Other requests follow a fixed table. Anything not listed, including re-entering the
            // same state other than ATTACK, returns false.
            switch(  current_state  )  {
                case  PlayerState.STAND      : if ( requested_state == PlayerState.WALK          )  return  true;
                                               if ( requested_state == PlayerState.JUMP          )  return  true;
                                               if ( requested_state == PlayerState.FALL          )  return  true;
                                               if ( requested_state == PlayerState.ATTACK        )  return  true;
                                               break;
                case  PlayerState.WALK       : if ( requested_state == PlayerState.STAND         )  return  true;
                                               if ( requested_state == PlayerState.JUMP          )  return  true;
                                               if ( requested_state == PlayerState.FALL          )  return  true;
                                               if ( requested_state == PlayerState.ATTACK        )  return  true;
                                               break;
                case  PlayerState.JUMP       : if (  requested_state == PlayerState.DOUBLE_JUMP  )  return  true;
                                               if (  requested_state == PlayerState.FALL         )  return  true;
                                               break;
                case  PlayerState.DOUBLE_JUMP: if (  requested_state == PlayerState.FALL         )  return  true;
                                               break;
                case  PlayerState.FALL       : if (  requested_state == PlayerState.STAND        )  return  true;
                                               if (  requested_state == PlayerState.WALK         )  return  true;
                                               // A double jump is allowed from FALL only if none
                                               // has been used since the last landing, which clears
                                               // hasDoubleJumped.
                                               if (  requested_state == PlayerState.DOUBLE_JUMP  )  return !hasDoubleJumped;
                                               break;
                case  PlayerState.ATTACK     : if (  requested_state == PlayerState.STAND        )  return  time_in_state  >  ATTACK_STATE_TIME;
                                               if (  requested_state == PlayerState.WALK         )  return  time_in_state  >  ATTACK_STATE_TIME;
                                               if (  requested_state == PlayerState.JUMP         )  return  time_in_state  >  ATTACK_STATE_TIME;
                                               if (  requested_state == PlayerState.ATTACK       )  return  time_in_state  >  ATTACK_STATE_TIME;
                                               // With defaults, a combo request 0.4 s into an
                                               // attack passes, since 0.3 < 0.4 < 0.55. At 0.6 s
                                               // combat asks for ATTACK instead.
                                               if (  requested_state == PlayerState.COMBO_ATTACK )  return  time_in_state  >  ATTACK_TO_COMBO_TIME  &&  time_in_state  <  ATTACK_STATE_TIME;
                                               break;
                case  PlayerState.COMBO_ATTACK:if (  requested_state == PlayerState.STAND        )  return  time_in_state  >  COMBO_ATTACK_STATE_TIME;
                                               if (  requested_state == PlayerState.WALK         )  return  time_in_state  >  COMBO_ATTACK_STATE_TIME;
                                               if (  requested_state == PlayerState.JUMP         )  return  time_in_state  >  COMBO_ATTACK_STATE_TIME;
                                               if (  requested_state == PlayerState.ATTACK       )  return  time_in_state  >  COMBO_ATTACK_STATE_TIME;
                                               break;
                // There is no route from DAMAGE to FALL. An airborne player who has been hit stays
                // in DAMAGE until it jumps or, after DAMAGE_STATE_TIME, stands or walks.
                case  PlayerState.DAMAGE     : if (  requested_state == PlayerState.JUMP         )  return  true;
                                               if (  requested_state == PlayerState.STAND        )  return  time_in_state  >  DAMAGE_STATE_TIME;
                                               if (  requested_state == PlayerState.WALK         )  return  time_in_state  >  DAMAGE_STATE_TIME;
                                               break;
            }
            return  false;
        }
    }
}
