using UnityEngine;

/// <summary>
/// Empty component; Enemy only fetches it on layer 8.
/// </summary>
public class Boss : MonoBehaviour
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
