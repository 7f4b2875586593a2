using UnityEngine;

/// <summary>
/// One championship event's trophy: 3 shows gold, 2 silver, 1 bronze and 0 none.
/// </summary>
public class UITrophy : MonoBehaviour
{
	public GameObject gold;
	public GameObject silver;
	public GameObject bronze;

	public void Set(int trophy)
	{
		gold.SetActive(trophy == 3);
		silver.SetActive(trophy == 2);
		bronze.SetActive(trophy == 1);
	}
}
