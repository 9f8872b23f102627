/*
 * A pickup the player can carry: the pack object destroys itself once Player.pack is true, and the
 * Wall check hides the sub object.
 */
using UnityEngine;

public class Pack : MonoBehaviour
{
    public GameObject sub;
    Collider2D coll;
    public Vector2 boxSize;
    Player p;
    // Start is called before the first frame update
    void Start()
    {
        coll = GetComponent<Collider2D>();
        p = GameObject.Find("Player").GetComponent<Player>();
        
    }

    // Update is called once per frame
    void Update()
    {
        // The pack's own collider is passed in, so this per-frame check reads the pack's own tag.
        OnTriggerEnter2D(coll);

        if(p.pack){
            Destroy();
        }
        
    }

    void OnTriggerEnter2D(Collider2D collision){
        if(collision.tag == "Wall"){
            sub.SetActive(false);
        }
    }
    void OnDrawGizmos()
    {
        Gizmos.color = Color.green;
        Gizmos.DrawWireCube(new Vector2(transform.position.x, transform.position.y), boxSize);
           
        
    }
    public void Destroy(){
        Destroy(this.gameObject);
    }
 }
