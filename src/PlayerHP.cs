using UnityEngine;

/// <summary>
/// Empty component; the Player's Hpsys field points to it.
/// </summary>
public class PlayerHP : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
