using UnityEngine;

/// <summary>
/// Shared health and sight state for every enemy kind, told apart by layer: 6 walking, 7 shooting,
/// 8 boss.
/// </summary>
public class Enemy : MonoBehaviour
{
   [SerializeField]
    public int Hp;
    public int maxhp;

    public bool Psight;
    GEnemy Ge;
    AEnemy Ae;
    Boss boss;
    EnemyHP_Bar hpbar;
    Player Pscript;
    Collider2D Enemycoll;
    public GameManager GM;
    
    public int mobnum;
    bool dead;

 

    // Start is called before the first frame update
    void Start()
    {
        // Whatever Hp holds at Start becomes the maximum; GameManager writes Hp right after
        // Instantiate, before Start runs.
        maxhp = Hp;
        hpbar = GetComponent<EnemyHP_Bar>();
        hpbar.maxHP = maxhp;
        hpbar.hpchecker(Hp);

        Enemycoll = gameObject.GetComponent<Collider2D>();
        if(gameObject.layer == 6){
            Ge = gameObject.GetComponent<GEnemy>();
            
        }else if(gameObject.layer == 7){
            Ae = gameObject.GetComponent<AEnemy>();

        }else if(gameObject.layer == 8){

            boss = gameObject.GetComponent<Boss>();

        }
         // Needs an object named exactly "GameManager" in the scene.
         GM = GameObject.Find("GameManager").GetComponent<GameManager>();
         
         Psight = false;

    }

    // Update is called once per frame
    void Update()
    {
        // Passes its own collider, so this kills the enemy whenever this object is on layer 9.
        OnTriggerEnter2D(Enemycoll);
    
        
    }
    public void OnDamaged(int dmg){

        Hp = Hp - dmg;
        hpbar.hpchecker(Hp);

        // Being hit gives the enemy sight of the player even out of range.
        if(!Psight){

            Psight = true;
        }

        
        
        if(Hp <= 0) Dead();

    }
    void Dead(){

        // Destroy waits for the end of the frame, so a second hit in the same frame must not count again.
        if(dead) return;
        dead = true;
        if(gameObject.layer == 6){
            // Lowering the live count lets GameManager spawn a replacement.
            GM.currenemynum_G --;
        }else if(gameObject.layer == 7){

            GM.currenemynum_A --;
        }
        Destroy(this.gameObject);

        
    }
    void OnTriggerEnter2D(Collider2D collision){
        if(collision.gameObject.layer == 9) Dead();
    }

    /// <summary>
    /// Only walking enemies have Ge set; on any other layer this call has nothing to forward to.
    /// </summary>
    public void Guarde(){

        Ge.Guarded();
    }
}
