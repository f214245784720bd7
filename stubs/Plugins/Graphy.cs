// Stands in for Graphy (Tayx.Graphy, the FPS/memory overlay). The game only has `using Tayx.Graphy;`, so the
// namespace holds just its manager component, which does nothing.
using UnityEngine;

namespace Tayx.Graphy
{
    public class GraphyManager : MonoBehaviour
    {
    }
}
