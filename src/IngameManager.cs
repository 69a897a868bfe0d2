using CoverShooter;
using UnityEngine;

public class IngameManager : MonoBehaviour
{
    public static IngameManager instance;

    public ThirdPersonCamera Camera;
    public Transform StormCylinder;
    public Transform Plane;

    void Awake()
    {
        instance = this;
    }
}
