using UnityEngine;
using System.Collections.Generic;
using GameEntities;

namespace Generator
{
	/// <summary>
	/// The trucks in play, by key. A truck is built from "Assets/Trucks/" + its chassis at once: the
	/// callback runs before Create returns.
	/// </summary>
	public static class Trucks
	{
		static Dictionary<string, TruckContainer> containers = new Dictionary<string, TruckContainer>();
		static Dictionary<string, CarController> trucks = new Dictionary<string, CarController>();

		public static CarController PlayerTruck
		{
			get; set;
		}

		public static CarController Create(string key, TruckInfo truck, Vector3 position, Quaternion rotation)
		{
			return Create(key, truck, position, rotation, null, 0);
		}

		public static CarController Create(string key, TruckInfo truck, Vector3 position, Quaternion rotation, CallBackTruckCreated callback)
		{
			return Create(key, truck, position, rotation, callback, 0);
		}

		/// <summary>
		/// A truck already under this key is replaced.
		/// </summary>
		public static CarController Create(string key, TruckInfo truck, Vector3 position, Quaternion rotation, CallBackTruckCreated callback, int id)
		{
			Remove(key);

			TruckContainer ctr = new TruckContainer(key, truck, position, rotation, callback, id);
			GameObject o = (GameObject)Object.Instantiate(Resources.Load("Assets/Trucks/" + truck.chassis));
			o.name = key;
			o.transform.position = position;
			o.transform.rotation = rotation;

			CarController car = o.GetComponentInChildren<CarController>();
			car.TruckInfo = truck;
			ctr.creationTime = Time.time;
			containers[key] = ctr;
			trucks[key] = car;

			if (callback != null)
				callback(car, id);

			return car;
		}

		public static void Remove(string key)
		{
			CarController car;
			if (trucks.TryGetValue(key, out car))
			{
				Destroy(car);
				trucks.Remove(key);
				containers.Remove(key);
			}
		}

		public static void ClearAll()
		{
			ClearAllExcept(null);
		}

		/// <summary>
		/// Removes every truck but the one kept; PlayerTruck stays only if it is the one kept.
		/// </summary>
		public static void ClearAllExcept(CarController keep)
		{
			foreach (string key in new List<string>(trucks.Keys))
			{
				if (keep == null || trucks[key] != keep)
					Remove(key);
			}
			if (keep == null || PlayerTruck != keep)
				PlayerTruck = null;
		}

		static void Destroy(CarController car)
		{
			if (car == PlayerTruck)
				PlayerTruck = null;
			if (car != null)
				Object.Destroy(car.transform.root.gameObject);
		}
	}
}
