/*
 * Holds the parameters of one level request: type, placement, name, id and the callback to run
 * once the level exists. The constructor stamps invokeTime with Time.time but does not set
 * creationTime or level.
 */
using UnityEngine;

public class LevelContainer
    {
        public Vector3 position;
        public Quaternion rotation;
        public float invokeTime;
        public float creationTime;

        public string name;
        public int id;
        public string type;
        public Level level;
        public CallBackLevelCreated callback;

        public LevelContainer(string type, Vector3 position, Quaternion rotation, CallBackLevelCreated callback, string name, int id)
        {
            this.type = type;
            this.position = position;
            this.rotation = rotation;

            this.name = name;
            this.id = id;
            this.callback = callback;

            this.invokeTime = Time.time;
        }
    }
