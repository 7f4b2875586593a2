/*
 * Holds one truck creation request: the key, truck data, position, rotation, id and the callback
 * to run once the truck exists. The constructor stamps invokeTime with Time.time but does not set
 * creationTime.
 */
using UnityEngine;
using GameEntities;

    public class TruckContainer
    {
        public Vector3 position;
        public Quaternion rotation;
        public float invokeTime;
        public float creationTime;
        public int id;
        public CallBackTruckCreated callback;
        public TruckInfo truck;
        public string key;

        public TruckContainer(string key, TruckInfo truck, Vector3 position, Quaternion rotation, CallBackTruckCreated callback, int id)
        {
            this.position = position;
            this.rotation = rotation;
            this.id = id;
            this.callback = callback;
            this.truck = truck;
            this.key = key;

            this.invokeTime = Time.time;
        }
    }
