// Namespaces that src files import without using any type from them (engine namespaces the engine
// stand-in does not fill, and the game's own libraries); declared here so those usings compile.
namespace UnityEngine.UI { }
namespace UnityEngine.EventSystems { }
namespace UnityEngine.Events { }
namespace UnityEngine.Networking { }
namespace HL.Core { }
namespace HL.Unity.Core { }
namespace IF.Data.Challenge { }
