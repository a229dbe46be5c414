using UnityEngine;

/// <summary>
/// Component holding two scene transforms: a switch point and a motor locator.
/// </summary>
[AddComponentMenu("Character/Switch 2 Motor")]
public class Switch2Motor : MonoBehaviour
{
    public Transform m_switchPoint;
    public Transform m_motorLocator;
    
    // Use this for initialization
    void Start()
    {
    
    }
    
    // Update is called once per frame
    void Update()
    {
    
    }

    void OnTriggerEnter(Collider other)
    {
       
    }
        
}
