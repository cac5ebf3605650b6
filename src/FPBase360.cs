using UnityEngine;

// ================================= FPBase360 ===============================
// Base class for 360 degree objects; enables physics on start.

public class FPBase360 : FPBaseObject
{
    protected void Start()
    {
        // The flag is set before base.Start so that the base start-up sees physics already
        // enabled.
        enablePhysics = true;
        base.Start();
    }
}
