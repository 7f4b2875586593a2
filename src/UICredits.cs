/*
 * On Awake, adds each UIListItemContainer found among this object's children to the scroll list.
 */
using UnityEngine;

using Prime31;

using GameEntities;
public class UICredits : MonoBehaviour 
{
	[SerializeField] private UIScrollList list;
	
	void Awake()
	{
		foreach (UIListItemContainer credit in GetComponentsInChildren<UIListItemContainer>())
		{
			list.AddItem(credit);
		}
	}
}
