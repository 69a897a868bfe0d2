// Stand-in for ControlFreak2, the touch-input plug-in: the cursor settings MenuScript writes.
using UnityEngine;

namespace ControlFreak2
{
    public static class CFCursor
    {
        public static CursorLockMode lockState;
        public static bool visible;
    }
}
