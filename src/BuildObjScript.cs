using UnityEngine;

public class BuildObjScript : MonoBehaviour
{
}
