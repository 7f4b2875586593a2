/*
 * Memberless subclass of Tag, adding nothing to it.
 */
using UnityEngine;

public class TagHasCubeMap : Tag
{

}
