// Stand-in for the game engine's networking namespace (UnityEngine.Networking), which the scripts
// only name in a using; this one empty type lets it compile.
namespace UnityEngine.Networking
{
    public class UnityWebRequest
    {
    }
}
