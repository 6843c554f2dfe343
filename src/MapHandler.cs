/*
 * Empty MonoBehaviour whose Start does nothing.
 */
using Mirror;
using UnityEngine;

public class MapHandler : MonoBehaviour
{
    void Start()
    {
        
    }
}
