/*
 * Empty abstract base. ScrollList keeps its created items as this type.
 */
using UnityEngine;

public abstract class ScrollListItem : MonoBehaviour 
{

}
