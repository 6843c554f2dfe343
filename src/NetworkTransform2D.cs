/*
 * Declares an empty network behaviour with no state or logic.
 */
using Mirror;
using UnityEngine;

public class NetworkTransform2D : NetworkBehaviour
{
}
