// Stand-in for the engine's standard assets: behaviours that the scripts only find by name and
// switch on and off. They do nothing here.
using UnityEngine;

public class FPSWalker : MonoBehaviour
{
}

public class BlurEffect : MonoBehaviour
{
}
