// Stand-in for the Universal Render Pipeline's 2D light: only its enabled state is kept.
namespace UnityEngine.Experimental.Rendering.Universal
{
    public class Light2D : Behaviour { }
}
