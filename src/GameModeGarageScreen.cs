using UnityEngine;
using GameEntities;

/// <summary>
/// The garage, after an event or from the main menu. It shows the truck it is handed (or the
/// profile's) on the showroom spot under an orbit camera, offers "unlock everything" while that is
/// not owned, and leads back to the championship standings when it came from one, else to the main
/// menu. Buttons: "garage_back", "garage_unlock" (opens the offer).
/// </summary>
public class GameModeGarage : GameModeBase
{
	LevelInfo level;
	ChampionshipInfo championship;
	CarController truck;

	GameObject pivot;
	UIButton3D btnBack;
	UIButton3D btnUnlock;
	UIPurchaseEverything offer;

	Vector3 truckTarget = new Vector3(-25.97f, -1.908f, -4.19f);

	public GameModeGarage()
	{
	}

	public GameModeGarage(LevelInfo level, CarController truck)
	{
		this.level = level;
		this.truck = truck;
	}

	public GameModeGarage(ChampionshipInfo championship, CarController truck)
	{
		this.championship = championship;
		this.truck = truck;
	}

	public override void Open(GameModeMachine m)
	{
		SoundManager.Load(SoundGroup.MainMenu);

		pivot = new GameObject("GARAGE");
		pivot.transform.position = truckTarget + new Vector3(0f, 1.6f, 0f);
		CameraRotate cameraRotate = (CameraRotate)Generator.Cameras.CreateRotate("garage_camera", pivot, pivot.transform, 10f);
		cameraRotate.defaultFov = 33f;
		cameraRotate.useIdealYAngle = true;
		cameraRotate.idealYAngle = 4f;
		cameraRotate.SetAngle(150f, 4f);
		Generator.Cameras.EnableCamera("garage_camera");

		GameObject ui = Generator.UI.CreateImmediate("ui_garage", "GameModeGarage", "ui_garage", null, UICameraOrtho.Instance.transform.position, Quaternion.identity);
		btnBack = ui.transform.Find("garage_back").GetComponent<UIButton3D>();
		btnUnlock = ui.transform.Find("garage_unlock").GetComponent<UIButton3D>();
		btnBack.SetInputDelegate(BackDelegate);
		btnUnlock.SetInputDelegate(UnlockDelegate);

		offer = Generator.UI.CreateImmediate("ui_purchase_everything", "GameModeGarage", "ui_purchase_everything", null, UICameraOrtho.Instance.transform.position, Quaternion.identity).GetComponent<UIPurchaseEverything>();
		offer.Visibility = false;
		GenericStoreProduct product;
		if (Store.GetProductInfo(Store.PRODUCT_ID.UNLOCK_EVERYTHING, out product))
		{
			offer.inappPrice.Text = product.formattedPrice;
		}
		btnUnlock.gameObject.SetActive(!Database.GetIAPAvailable(52));

		// A truck kept from the event is moved onto the showroom spot; otherwise the profile's
		// truck is built there.
		if (truck != null)
		{
			truck.MoveTo(truckTarget, Quaternion.identity);
			TruckLoaded(truck, 0);
		}
		else
		{
			TruckInfo info;
			Database.Truck(Database.Profile.truck, out info);
			Generator.Trucks.Create("garage", info, truckTarget, Quaternion.identity, TruckLoaded);
		}
	}

	void TruckLoaded(CarController loaded, int id)
	{
		truck = loaded;
		Generator.Trucks.PlayerTruck = loaded;
		loaded.TruckUpgrades.Initialise(true);
		gameModeLoaded(1);
	}

	/// <summary>
	/// The answer to the offer's purchase: once paid, the offer goes and the truck shows its
	/// unlocked upgrades. A failure has already been reported by the store.
	/// </summary>
	public void InAppPurchased(Store.StoreResultEnum result, GenericStoreTransaction transaction)
	{
		if (result == Store.StoreResultEnum.Success)
		{
			btnUnlock.gameObject.SetActive(false);
			if (truck != null)
			{
				truck.TruckUpgrades.Initialise(true);
			}
			Generator.UI.Confirm(null, "Unlock Everything", "Every truck, upgrade and level is now unlocked.", "OK");
		}
	}

	void UnlockDelegate(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			SoundManager.Play("TAP");
			offer.Visibility = true;
		}
	}

	void BackDelegate(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			SoundManager.Play("TAP");
			Back();
		}
	}

	void Back()
	{
		ChampionshipResults results;
		if (championship != null && Database.FindUnfinishedChampionship(championship.OID, out results))
		{
			GameModeMachine.Instance.Mode = new GameModeChampionship(championship, results);
		}
		else
		{
			GameModeMachine.Instance.Mode = new GameModeMainMenu(level, championship);
		}
	}

	public override void ManualUpdate(GameModeMachine m)
	{
		// Escape closes the offer first; the garage is left only with no screen in front.
		if (PlayerActions.Cancel.WasPressed && !GameModeMachine.Loading)
		{
			if (Menu.Front == offer)
			{
				offer.Visibility = false;
			}
			else if (Menu.Front == null)
			{
				Back();
			}
		}
	}

	public override void Close(GameModeMachine m)
	{
		btnBack.RemoveInputDelegate(BackDelegate);
		btnUnlock.RemoveInputDelegate(UnlockDelegate);
		Generator.Cameras.ClearAllFromOwner(pivot);
		Generator.Trucks.ClearAll();
		Generator.UI.ClearAllFromType("GameModeGarage");
		Object.Destroy(pivot);
	}
}
