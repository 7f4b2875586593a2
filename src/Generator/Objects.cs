/*
 * A static registry that instantiates prefabs from Resources and tracks them by a type string, so
 * a caller can later destroy every object of one type at once. Objects created with a nonzero life
 * are left for Unity to destroy after that many seconds and are never registered. Objects with
 * life zero stay in a multi-value dictionary until ClearAllFromType removes them. Names come from
 * GetUniqueName when the caller gives none.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;
using SD.Tools.Algorithmia.Timers;
using SD.Tools.Algorithmia.GeneralDataStructures;

    namespace Generator
    {
        public static class Objects
        {

            static bool allowUpdate = false;
            static MultiValueDictionary<string, ObjectContainer> objectContainers = new MultiValueDictionary<string, ObjectContainer>();
            /// <summary>
            /// Next candidate suffix for GetUniqueName; it only increases.
            /// </summary>
            static int objectNameCount = 0;

            /// <summary>
            /// Finds the lowest "objectN" name no registered object has, at or after the last counter
            /// value. The counter never goes down.
            /// </summary>
            public static string GetUniqueName()
            {

                // For example, with object0 and object1 registered and the counter at 0, the loop
                // stops at 2 and returns object2; each check scans every registered container.
                while (objectContainers.Values.Any(ctrs => ctrs.Any(ctr => ctr.name == "object" + objectNameCount)))
                    objectNameCount++;

                return "object" + objectNameCount;
            }

            public static bool AllowUpdate
            {
                get { return allowUpdate; }
                set { allowUpdate = value; }
            }

            /// <summary>
            /// Destroys every object of this type; the other types stay registered.
            /// </summary>
            public static void ClearAllFromType(string type)
            {
                // DestroyImmediate removes each object within this call, so nothing of this type
                // is left in the scene for the rest of the frame.
                foreach (ObjectContainer ctr in objectContainers.GetValues(type, true))
                {
                    GameObject.DestroyImmediate(ctr.obj.gameObject);
                    ctr.obj = null;
                    ctr.parent = null;

                }
                objectContainers.Remove(type);
            }

            static void Add(string type, ObjectContainer o)
            {
                objectContainers.Add(type, o);

            }

            #region Create Immediate

            /// <summary>
            /// Generates a name, then forwards; a nonzero life means the object is not registered.
            /// </summary>
            public static GameObject CreateImmediate(string type, string path, Transform parent, Vector3 position, Quaternion rotation, float life)
            {
                return CreateImmediate(GetUniqueName(), type, path, parent, position, rotation, life);
            }

            /// <summary>
            /// Passes life 0, so the object is registered under its type.
            /// </summary>
            public static GameObject CreateImmediate(string name, string type, string path, Transform parent, Vector3 position, Quaternion rotation)
            {
                return CreateImmediate(name, type, path, parent, position, rotation, 0);
            }

            /// <summary>
            /// Loads the prefab from Resources at "Assets/" plus path. If the load, the
            /// instantiation or the cast throws, the exception is logged and not rethrown, and o
            /// stays null for the caller.
            /// </summary>
            public static GameObject CreateImmediate(string name, string type, string path, Transform parent, Vector3 position, Quaternion rotation, float life)
            {
                GameObject o = null;

                try
                {
                    o = (GameObject)GameObject.Instantiate(Resources.Load("Assets/" + path));

                    o.transform.parent = parent;
                    // Position is set in the parent's local space, but rotation is set in world
                    // space.
                    o.transform.localPosition = position;
                    o.transform.rotation = rotation;
                    o.name = name;

                    // Timed objects are destroyed by Unity after life seconds and never enter the
                    // registry, so ClearAllFromType does not see them.
                    if (life != 0.0f)
                        GameObject.Destroy(o, life);
                    else
                    {

                        // The container records the requested parent, position and rotation, with
                        // no callback and id 0.
                        ObjectContainer ctr = new ObjectContainer(type, parent, position, rotation, null, name,
                            0);
                        ctr.obj = o;

                        objectContainers.Add(type, ctr);
                    }

                }
                catch (Exception e)
                {
                    Debug.LogException(new Exception(string.Format("Unable to load prefab {0} due to: {1}", path,
                        e.Message)));
                }



                return o;
            }


            #endregion
        }
    }
