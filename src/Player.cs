/*
 * Handles the player's input, movement and combat each frame. Attacks, guards and pack pickup all
 * sample a box near pos with Physics2D.OverlapBoxAll and call into the Enemy components they find.
 * Attack and guard boxes sit 0.5 left of pos when facing left and on pos when facing right, and
 * flipX true means facing right. One cooldown, curAtk, gates both attack kinds, and the Animator's
 * Jump bool doubles as the airborne flag. Carrying a pack charges a meter that must fill before
 * the pack can be thrown, and contact damage pushes the player back and swaps its layer for three
 * seconds.
 */
using UnityEngine;

public class Player : MonoBehaviour
{
    public float movesp;
    public float maxsp;

    public float jumpow;

    public int backpow;

    

    public int Atkdmg;
    public float Atktime;

    public float curAtk;

    public float currinput;
    [SerializeField]
    int Hp;
    public int maxHP;



    public bool topattack;

    public bool pack;

    public bool jumping;

    public int packpow;

    public float chargepack;
    public float maxcharge;

    public float dirc;

    public GameObject prepack;

    Collider2D coll;
    Rigidbody2D rigid;
    Transform trans;

    public Animator Pani;
    public SpriteRenderer Render;
    public Transform pos;

    public PlayerHP Hpsys;
    public Fillpack packbar;

    public Vector2 boxSize;
    public Vector2 TopSize;
    public Vector2 GuardSize;

    GameManager GM;
    Pack packscript;
    // Start is called before the first frame update
    void Start()
    {
        coll = gameObject.GetComponent<Collider2D>();
        rigid = gameObject.GetComponent<Rigidbody2D>();
        trans = gameObject.GetComponent<Transform>();
        Pani = GetComponent<Animator>();
        jumping = false;
        GM = GameObject.Find("GameManager").GetComponent<GameManager>();

        // Hp is filled to maxHP only on stage 1; on other stages it keeps its serialized value.
        if(GM.Stagenum == 1)
        Hp = maxHP;
    }

    // Update is called once per frame
    void Update()
    {   
        if(pack){

        packcharger();
        }

        // Attack and TopAttack zero curAtk, and Reload adds deltaTime until curAtk reaches
        // Atktime. With Atktime 0.5, the next attack is allowed about half a second later.
        if(Input.GetButtonDown("Attack") && curAtk >= Atktime){

           

            if(Pani.GetBool("Jump")){
                topattack = true;
                TopAttack();

            }else{
            Attack();
            Pani.SetBool("Attack",true);
            }
            
        }

        Reload();

        if(Input.GetButtonDown("Pack") && pack){
            
            if(chargepack >= maxcharge){

                // The throw direction comes from the last nonzero horizontal input. If none was
                // ever read, currinput is 0 and the throw goes left.
                PackAttack(currinput > 0 ? 1 : -1);
                
            }
        }else if(Input.GetButtonDown("Pack")){

            Packchecker();
            
        }
        if(Input.GetButtonDown("Jump") && !Pani.GetBool("Jump")){
            Jump();
        }
        
        if(Input.GetKey(KeyCode.S) && !Pani.GetBool("Jump")){
            Guard();
        }
       
        // currinput is updated only while the axis is nonzero, so it keeps the last direction for
        // PackAttack. With no input, Movement is skipped and the horizontal velocity is left as it
        // was.
        if(Input.GetAxis("Horizontal")!= 0){
          
        currinput = Input.GetAxis("Horizontal");
        Movement();
       
        
        }
        JumpManage();
        
    }
    void Jump(){
        // Setting Jump blocks another jump until JumpManage sees that the player has landed.
        rigid.AddForce(Vector2.up*jumpow,ForceMode2D.Impulse);
            jumping = true;
            Pani.SetBool("Jump",true);
    }
    void JumpManage(){

        // Near-zero vertical speed counts as landed only while touching something, so not at the
        // peak of a jump.
        if(Mathf.Abs(rigid.velocity.y) < 0.01 && coll.IsTouchingLayers()){

            Pani.SetBool("Jump",false);
            jumping = false;
        }
    }
    void Movement(){

        rigid.velocity = new Vector2(currinput*movesp,rigid.velocity.y);

                if(currinput > 0){

                    Render.flipX = true;
                   
                }else if(currinput < 0){
                    Render.flipX = false;
                }
                // Example: with movesp 10, maxsp 6 and full input, the velocity is set to 10 and
                // then clamped to 6.
                if(rigid.velocity.x > maxsp){
                    rigid.velocity = new Vector2(maxsp,rigid.velocity.y);
                }else if(rigid.velocity.x < -maxsp){

                rigid.velocity = new Vector2(-maxsp,rigid.velocity.y);
                }
    }

    void Attack(){
       
        topattack = false;

        

       if(!Render.flipX){

           Collider2D[] colls = Physics2D.OverlapBoxAll(new Vector2(pos.position.x - 0.5f, pos.position.y), boxSize,0);
                foreach(Collider2D coll in colls){

                    if(coll.tag == "GEnemy" || coll.tag == "AEnemy"){
                    // Each overlapping collider with either tag gets one OnDamaged call, which
                    // also sets that enemy's Psight.
                    coll.GetComponent<Enemy>().OnDamaged(Atkdmg);

                    

                    Debug.Log("Hit with Enemy");

                }


            }

       }else {

           Collider2D[] colls = Physics2D.OverlapBoxAll(pos.position, boxSize,0);
                foreach(Collider2D coll in colls){

                    if(coll.tag == "GEnemy" || coll.tag == "AEnemy"){
                    coll.GetComponent<Enemy>().OnDamaged(Atkdmg);

                    

                    Debug.Log("Hit with Enemy");

                }


            }


       }

       

       curAtk = 0;

    }

    void Reload(){

        if(curAtk < Atktime){
            curAtk += Time.deltaTime;
        }
    }
    /// <summary>
    /// Same as Attack but 0.5 higher, with TopSize and double damage.
    /// </summary>
    void TopAttack(){
        
         Pani.SetBool("TopAttack",true);
         curAtk = 0;

       if(!Render.flipX){

           Collider2D[] colls = Physics2D.OverlapBoxAll(new Vector2(pos.position.x - 0.5f, pos.position.y + 0.5f), TopSize,0);
                foreach(Collider2D coll in colls){

                    if(coll.tag == "GEnemy" || coll.tag == "AEnemy"){
                    coll.GetComponent<Enemy>().OnDamaged(Atkdmg*2);

                    

                    Debug.Log("Hit with Enemy as TopAttack");

                }


            }

       }else {

           Collider2D[] colls = Physics2D.OverlapBoxAll(new Vector2(pos.position.x , pos.position.y + 0.5f), TopSize,0);
                foreach(Collider2D coll in colls){

                    if(coll.tag == "GEnemy" || coll.tag == "AEnemy"){
                    coll.GetComponent<Enemy>().OnDamaged(Atkdmg*2);

                    

                    Debug.Log("Hit with Enemy as TopAttack");

                }


            }


       }
    }

    void PackAttack(float inputdir){

        // The pack spawns one unit toward the throw side. The caller passes only 1 or -1, so one
        // impulse branch always runs.
        GameObject go = Instantiate(prepack,new Vector2(transform.position.x + inputdir, transform.position.y),transform.rotation);
        Rigidbody2D rigids = go.GetComponent<Rigidbody2D>();
        if(inputdir > 0)
        rigids.AddForce(new Vector2(packpow,3),ForceMode2D.Impulse);
        else if(inputdir < 0 )
        rigids.AddForce(new Vector2(-packpow,3),ForceMode2D.Impulse);
         
        
        // Clearing pack stops charging and lets the next Pack press search for a pack again.
        pack = false;
        chargepack = 0;
        packbar.checker(chargepack, maxcharge);
    }

    void packcharger(){
       // chargepack counts seconds and can pass maxcharge by one frame's deltaTime. The bar shows
       // the ratio, so 1.5 of 3 shows as 0.5.
       if(chargepack < maxcharge){ 
           chargepack += Time.deltaTime;
       }
        packbar.checker(chargepack, maxcharge);
    }

     void OnDrawGizmos()
    {
        // topattack stays true after a TopAttack until the next Attack or Guard, so the gizmo
        // keeps showing the taller box.
        if(!topattack){
        
        if(!Render.flipX){
            Gizmos.color = Color.green;
            Gizmos.DrawWireCube(new Vector2(pos.position.x - 0.5f, pos.position.y), boxSize);
           
        }else {
            Gizmos.color = Color.green;
            Gizmos.DrawWireCube(pos.position, boxSize);
            
        }
        }else if(topattack){

            if(!Render.flipX){
            Gizmos.color = Color.green;
            Gizmos.DrawWireCube(new Vector2(pos.position.x - 0.5f, pos.position.y + 0.5f), TopSize);
           
        }else {
            Gizmos.color = Color.blue;
            Gizmos.DrawWireCube(new Vector2(pos.position.x , pos.position.y + 0.5f), TopSize);
            
        }

        }
    }

    void Guard(){

         topattack = false;

        
         
        if(!Render.flipX){

           Collider2D[] colls = Physics2D.OverlapBoxAll(new Vector2(pos.position.x - 0.5f, pos.position.y), boxSize,0);
                foreach(Collider2D coll in colls){

                    if(coll.tag == "GEnemy"){
                    
                    

                    // Guarde forwards to GEnemy.Guarded, which knocks the enemy back. Only
                    // GEnemy-tagged colliders are guarded against.
                    coll.GetComponent<Enemy>().Guarde();

                    

                    Debug.Log("Guard!");

                }else if(coll.tag == "EnemyBulellet"){
                    
                }


            }

       }else {

           Collider2D[] colls = Physics2D.OverlapBoxAll(pos.position, boxSize,0);
                foreach(Collider2D coll in colls){

                    if(coll.tag == "GEnemy"){

                        

                    

                    coll.GetComponent<Enemy>().Guarde();

                    

                    Debug.Log("Guard!");

                }else if(coll.tag == "EnemyBulellet"){
                
                }


            }


       }
    }


    void OnCollisionEnter2D(Collision2D collision){

        // Layer 6 is the layer Enemy.Start treats as a ground enemy, and touching one or an
        // EnemyBullet costs 1 Hp.
        if(collision.gameObject.layer == 6 || collision.gameObject.tag == "EnemyBullet"){

            Damaged(collision.transform.position, 1);
            
        }
    }
    void Damaged(Vector2 Pos, int Damage){
       
        // dirc points away from the hit source and is -1 when the x positions are equal. The
        // impulse also adds 1 upward.
        dirc = (transform.position.x - Pos.x > 0) ? 1: -1;

        rigid.AddForce(new Vector2(dirc*backpow, 1),ForceMode2D.Impulse);

        // The player stays on layer 8 at 40% alpha for 3 seconds, until Offdamaged restores layer
        // 1 and white.
        gameObject.layer = 8;
        Render.color = new Color(1,1,1,0.4f);

        Hp -= Damage;


        if(Hp <= 0) gameover();



        Invoke("Offdamaged",3);

        


    }

    void Offdamaged(){

        gameObject.layer = 1;
        Render.color = Color.white;
    }

    void gameover(){

        // With timeScale 0, deltaTime is 0 but Update still runs, so input is still read.
        Time.timeScale = 0.0f;
    }

    void Packchecker(){

        // This box is centred on pos whatever the facing. Finding a Pack sets pack, after which
        // Pack.Update destroys that pickup.
        Collider2D[] colls = Physics2D.OverlapBoxAll(new Vector2(pos.position.x, pos.position.y), boxSize,0);
        
        

        foreach(Collider2D coll in colls){
            
            if(coll.tag == "Pack"){

                Debug.Log("Pack is sighted");

                pack = true;
            }
        }
    }

    
}
