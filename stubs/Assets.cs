// Stand-ins for two asset-store packages the scripts use:
// MagicaCloth2.MagicaCloth (cloth physics): a component that can be enabled and disabled, nothing more.
// Joystick (an on-screen joystick): Horizontal and Vertical report where its stick is held; the host's
// touch input sets them.
namespace MagicaCloth2
{
    public class MagicaCloth : UnityEngine.Behaviour
    {
    }
}

public class Joystick : UnityEngine.MonoBehaviour
{
    public float Horizontal { get; set; }
    public float Vertical { get; set; }
}
