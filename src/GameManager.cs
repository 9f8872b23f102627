/*
 * Holds the stage number and keeps stage 1 populated. Each frame, while fewer ground or air
 * enemies are alive than the stage quota, it spawns one of each kind that is short. Enemy.Dead
 * lowers the counters, so a lost enemy is replaced on the next frame. Escape toggles pause through
 * timeScale.
 */
using UnityEngine;

public class GameManager : MonoBehaviour
{

    public int Stagenum;
    [SerializeField]
    int[] Genemynum;
    [SerializeField]
    int[] Aenemynum;

    public int currenemynum_G;
    public int currenemynum_A;

    public GameObject spawn;
    public GameObject Aspawn;

    public GameObject Genem1;
    public GameObject Genem2;

    public GameObject Aenem1;
    public GameObject Aenem2;

    public int[] gHp;
    public int[] sHP;

    
 
    int rand;
    public bool pauser;
  
    // Start is called before the first frame update
    void Start()
    {
       

        pauser = false;

        
        
       
       
       
       
    }

    // Update is called once per frame
    void Update()
    {
       if(Input.GetKeyDown(KeyCode.Escape)){

           pause();
       }
       // Genemynum is indexed before the stage check, so it needs at least Stagenum entries and
       // Stagenum must be at least 1.
       if(Genemynum[Stagenum-1] > currenemynum_G && Stagenum == 1){

           GameObject temp = Instantiate(Genem1,spawn.transform.position,spawn.transform.rotation);
           Enemy enemyinfo = temp.GetComponent<Enemy>();
           // Hp is set before the new Enemy's Start runs, so Start copies it into maxhp.
           enemyinfo.Hp = gHp[0];
           currenemynum_G ++;
       }

       if(Aenemynum[Stagenum-1] > currenemynum_A && Stagenum == 1){
           
           GameObject temp = Instantiate(Aenem1,Aspawn.transform.position,Aspawn.transform.rotation);
           Enemy enemyinfo = temp.GetComponent<Enemy>();
           enemyinfo.Hp = sHP[0];
           currenemynum_A ++;
       }
    }

    void pause(){

        if(!pauser){
            pauser = true;
            Time.timeScale = 0.0f;
        }else{

            pauser = false;
            Time.timeScale = 1.0f;

        }
    }
    
}
