// Stand-in for Spine (Spine.Unity), TextMesh Pro (TMPro), Master Audio (DarkTonic.MasterAudio) and LitJson:
// the game only names them in `using` lines, so each namespace only holds a hidden placeholder type.
namespace Spine.Unity { internal static class Placeholder { } }
namespace TMPro { internal static class Placeholder { } }
namespace DarkTonic.MasterAudio { internal static class Placeholder { } }
namespace LitJson { internal static class Placeholder { } }
