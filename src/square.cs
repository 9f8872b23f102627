using UnityEngine;

/// <summary>
/// Adds a rightward impulse every frame, so it speeds up without limit.
/// </summary>
public class square : MonoBehaviour
{
    
    public int num;
    Rigidbody2D rigid;
    // Start is called before the first frame update
    void Start()
    {
        rigid = GetComponent<Rigidbody2D>();
    }

    // Update is called once per frame
    void Update() {
        rigid.AddForce(Vector2.right,ForceMode2D.Impulse);
        
    }
}
