using UnityEngine;
using UnityEngine.UI;

public class Fillpack : MonoBehaviour
{
    public Slider Packbar;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
    /// <summary>
    /// Sets the slider to the charge fraction, e.g. 1.5 of 3 gives 0.5.
    /// </summary>
    public void checker(float num , float max){

        Packbar.value = num/max;
        
    }
}
