using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// Shows currentHP / maxHP on a slider.
/// </summary>
public class EnemyHP_Bar : MonoBehaviour
{
 public Slider hpbar;

 public int maxHP;
 public int currentHP;



    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // maxHP must be above zero; with both at zero the result is NaN.
        hpbar.value = (float)currentHP/(float)maxHP;
    }
    public void hpchecker(int hp){
        currentHP = hp;
    }
    
}
