/*
 * Drives a ranged enemy: it walks sideways until the player comes within range, then stands still
 * and fires bullets at the player on a timer. Update calls targeting first, which sets the Psight
 * flag on the sibling Enemy component. Once that flag is set, movement stops, and each time
 * currdelay reaches Attackdelay, Fire runs the pattern held in rand and Pattern rolls the next
 * one. The sprite flips at the screen edges, and that flip decides which way the enemy walks.
 */
using UnityEngine;

public class AEnemy : MonoBehaviour
{
    public GameObject Bullet;
    public float currdelay;
    public float Attackdelay;
    public float range;
    public float movespeed;

    private Enemy enemyinfo;
    public int rand;
    private int shotcount;
    private float distance;
    Player Player;
    SpriteRenderer render;
    // Start is called before the first frame update
    void Start()
    {
        currdelay = 0;
        enemyinfo =  gameObject.GetComponent<Enemy>();
        Player = GameObject.FindGameObjectWithTag("Player").GetComponent<Player>();
        render = GetComponent<SpriteRenderer>();
        // Enemy.Start, which also sets GM, may run after this one.
        enemyinfo.GM = GameObject.Find("GameManager").GetComponent<GameManager>();
        Pattern();
    }

    // Update is called once per frame
    void Update()
    {
        targeting();
        currdelay += Time.deltaTime;
       
        if(currdelay >= Attackdelay && enemyinfo.Psight){
            
            Fire();
            currdelay = 0;
            Pattern();

        }
        if(transform.position.x <= -7.5){

            render.flipX = true;

        }else if(transform.position.x >= 7.5){

            render.flipX = false;
            
        }
        
       
        if(!enemyinfo.Psight){
            move();
        }
               
    }
    /// <summary>
    /// Stage 1 rolls rand to 1 or 2, since Random.Range on ints excludes its upper bound, and stage
    /// 2 rolls it to 2 or 3. On any other stage rand keeps its value.
    /// </summary>
    void Pattern(){
        
        if(enemyinfo.GM.Stagenum == 1){


            
            rand = Random.Range(0,2) + 1;

            return;
        }
        if(enemyinfo.GM.Stagenum == 2){


            
             rand = Random.Range(1,3) + 1;
        }
    }

    void targeting(){
       
       distance = Vector2.Distance(transform.position,Player.transform.position);
       
       // This method only sets Psight and never clears it, so once the player has been within
       // range the enemy stays in attack mode.
       if(distance < range){

           enemyinfo.Psight = true;
       }
           
       
        
    }

    void Fire(){
          switch (rand)
            {
              
                case 1:

                    Pattern1();

                    break;

                case 2:

                    Pattern2();

                    break;

                case 3:

                    Pattern3();

                    break; 
            }
    }
    void Pattern1(){
         
         shoot();

     }  
    void Pattern2(){
    
        for(int i= 0; i < 3; i ++){

        Vector2 direc = Player.transform.position - transform.position;
        GameObject obj = Instantiate(Bullet,transform.position,transform.rotation);
        Rigidbody2D rigids = obj.GetComponent<Rigidbody2D>();
        
       // The random offset is added before normalizing, so its angular spread shrinks as the
       // player gets farther away. The y offset only ever points upward.
       direc += new Vector2(Random.Range(-0.5f,0.5f),Random.Range(0f,2f));

       rigids.AddForce(direc.normalized*3.0f,ForceMode2D.Impulse);
       
        }
    } 
    void Pattern3(){

        // Pattern3 restarts the count, and shoot then fires every 0.3 seconds, cancelling the
        // repeat on the third shot.
        shotcount = 0;

        InvokeRepeating("shoot",0.0f,0.3f);


    }
    void shoot(){
       
        Vector2 direc = Player.transform.position - transform.position;
        GameObject obj = Instantiate(Bullet,transform.position,transform.rotation);
        Rigidbody2D rigids = obj.GetComponent<Rigidbody2D>();
        
        
        rigids.AddForce(direc.normalized*3.0f,ForceMode2D.Impulse);
        shotcount ++;
        
        if(shotcount == 3) CancelInvoke("shoot");
        



        
    }
     void move(){
         
        

        if(!render.flipX)
        transform.Translate(Vector2.left*movespeed*Time.deltaTime);
       
        else
        transform.Translate(Vector2.right*movespeed*Time.deltaTime);
       
        
    }


}
