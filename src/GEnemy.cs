/*
 * Moves a ground enemy: it patrols sideways, reversing at x = ±7, until the sibling Enemy's Psight
 * is set, and then it faces the player and chases along x. Guarded is reached through Enemy.Guarde
 * when the player guards. It knocks the enemy away from the player and pauses the chase for 0.4
 * seconds, so the chase velocity does not overwrite the impulse.
 */
using UnityEngine;

public class GEnemy : MonoBehaviour
{
    [SerializeField]
    float distance;
    float curspeed;
    [SerializeField]
    float backpow;
    float dirc;
    bool guarded;
    public float MoveSpeed;
    

    Player Player;
    Rigidbody2D rigid;
    Enemy Enemyinfo;
    SpriteRenderer render;
    // Start is called before the first frame update
    void Start()
    {
        Player = GameObject.FindGameObjectWithTag("Player").GetComponent<Player>();
        rigid = gameObject.GetComponent<Rigidbody2D>();
        Enemyinfo = GetComponent<Enemy>();
        render = GetComponent<SpriteRenderer>();
        
        
        

    }

    // Update is called once per frame
    void Update()
    {
         distance = Vector2.Distance(transform.position,Player.transform.position);
        if(distance > 0 && Enemyinfo.Psight){
            
           
        LookPlayer();
         if(!guarded)
        MovetoPlayer();
        

        }
        
        else
        Movement();

        
        if(transform.position.x <= -7){

            render.flipX = true;

        }
        else if(transform.position.x >= 7){

            render.flipX = false;

        }
        
    }

    void MovetoPlayer(){
        
         
        // The whole velocity is replaced, so any vertical velocity is set to zero each frame.
        rigid.velocity = Vector2.right * curspeed;
       
        
    }
     void LookPlayer(){

        // When the x positions are equal, neither branch runs and curspeed keeps its last value.
        if(Player.transform.position.x - transform.position.x < 0){
           curspeed = -MoveSpeed;
           render.flipX = false;
        }else if(Player.transform.position.x - transform.position.x> 0){
           curspeed = MoveSpeed;
           render.flipX =  true;
        } 
    } 
    public void Guarded(){
        // dirc is -1 when the player is to the right, which pushes the enemy left, and 1
        // otherwise.
        dirc = (Player.transform.position.x - transform.position.x > 0) ? -1 : 1;
        rigid.AddForce(new Vector2(dirc*backpow,0), ForceMode2D.Impulse);
        Enemyinfo.Psight = true;
        guarded = true;
        Invoke("offGuarded", 0.4f);
    }
    void offGuarded(){
        guarded = false;
    }
    
      void Movement(){
         

         

        if(!render.flipX)
        rigid.velocity = Vector2.left*MoveSpeed;
       
        else
        rigid.velocity = Vector2.right*MoveSpeed;
        
        
        
    }
    
}
