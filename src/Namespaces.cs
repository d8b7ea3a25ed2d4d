// Namespaces that src files import without using any type from them (see shared/gaps/engine.md);
// declared here, in the game's own assembly, so those usings compile.
namespace UnityEngine.UI { }
namespace UnityEngine.EventSystems { }
namespace UnityEngine.Events { }
namespace UnityEngine.Networking { }
namespace HL.Core { }
namespace HL.Unity.Core { }
namespace IF.Data.Challenge { }
