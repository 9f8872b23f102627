using UnityEngine;

/// <summary>
/// Destroys its own object once the last trigger it entered carries the "Wall" tag.
/// </summary>
public class Bullet : MonoBehaviour
{
    Collider2D coll;
    void Start()
    {
        coll = gameObject.GetComponent<Collider2D>();
    }

    // Update is called once per frame
    void Update()
    {
        if(coll.tag == "Wall") Destroy(gameObject);
    }
    void OnTriggerEnter2D(Collider2D collision){
        coll = collision;
    }
}
