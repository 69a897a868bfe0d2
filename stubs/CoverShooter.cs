// Stand-in for CoverShooter, the shooter plug-in: the character motor and the camera that follows one.
using UnityEngine;

namespace CoverShooter
{
    public class CharacterMotor : MonoBehaviour { }

    public class ThirdPersonCamera : MonoBehaviour
    {
        public CharacterMotor Target;
    }
}
