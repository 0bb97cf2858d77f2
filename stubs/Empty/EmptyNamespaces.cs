// Stand-ins for libraries the game imports with a using line but never calls: DOTween (DG.Tweening),
// RSG Promise (RSG) and Boomlagoon.JSON. A namespace exists only when it holds a type, so each holds one
// empty internal class.
namespace DG.Tweening
{
	internal static class Unused { }
}

namespace RSG
{
	internal static class Unused { }
}

namespace Boomlagoon.JSON
{
	internal static class Unused { }
}
