// Empty declarations of namespaces that the project imports but uses nothing from
// (TextMesh Pro, the ZED camera, Cyborg scripting, Oculus Interaction, the engine's assertions and networking).
// An empty namespace exists only in its own compilation, so Game.csproj compiles this file as source.
namespace TMPro { }
namespace ZED { }
namespace Cyborg.Scripting { }
namespace Oculus.Interaction { }
namespace Oculus.Interaction.Input { }
namespace UnityEngine.Assertions.Must { }
namespace UnityEngine.Networking { }
