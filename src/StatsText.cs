/*
 * Component with an empty OnEnable, so enabling it changes nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class StatsText : MonoBehaviour
{    
 
    void OnEnable() 
    {        
    }
}
