/*
 * Declares an empty MonoBehaviour that adds no state or behaviour.
 */
using UnityEngine;
public class PlayerIcon_Mgr : MonoBehaviour
{
   
}
