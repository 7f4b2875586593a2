/*
 * Records one object request for Generator.Objects: type, parent, placement, name, id and
 * callback, with the instantiated GameObject kept in obj. The constructor stamps invokeTime with
 * Unity's Time.time and creationTime with the local system clock; it does not set owner, obj or
 * created.
 */
using UnityEngine;
using System;

    public class ObjectContainer
    {
        public UnityEngine.Vector3 position;
        public UnityEngine.Quaternion rotation;
        public float invokeTime;
        public System.DateTime creationTime;

        public string name;
        public int id;
        public UnityEngine.Transform parent;

        public string owner;

        public GameObject obj;
        public CallBackObjectCreated callback;
        public string type;

        public bool created;

        public ObjectContainer(string type, UnityEngine.Transform parent, UnityEngine.Vector3 position, UnityEngine.Quaternion rotation, CallBackObjectCreated callback, string name, int id)
        {
            this.type = type;
            this.parent = parent;
            this.position = position;
            this.rotation = rotation;

            this.name = name;
            this.id = id;
            this.callback = callback;

            this.invokeTime = Time.time;
            this.creationTime = System.DateTime.Now;
        }
    }
