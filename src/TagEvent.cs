/*
 * Component carrying one GameEntities.EventInfoType value, editable in the inspector.
 */
using UnityEngine;

public class TagEvent : MonoBehaviour
{
    public GameEntities.EventInfoType eventType;
}
