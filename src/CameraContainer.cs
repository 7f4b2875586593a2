/*
 * Bundles a camera with the object that owns it, a name and a flag for whether the player may use
 * it; all four stay settable after construction.
 */
using UnityEngine;

    public class CameraContainer
    {

        public CameraContainer(Object owner, CameraBase camera, string name, bool playerCanUse)
        {
            Owner = owner;
            Camera = camera;
            Name = name;
            PlayerCanUse = playerCanUse;

        }

        public Object Owner
        {
            get; set;
        }

        public CameraBase Camera
        {
            get; set;
        }

        public string Name
        {
            get; set;
        }

        public bool PlayerCanUse
        {
            get; set;
        }
    }
