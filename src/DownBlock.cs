/*
 * Component with empty Start and Update; it adds nothing beyond being attached to an object.
 */
using UnityEngine;

public class DownBlock : MonoBehaviour
{
    
    void Start()
    {
         
    }

    void Update()
    {
        
    }
}
