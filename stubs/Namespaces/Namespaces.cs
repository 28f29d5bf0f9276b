// Stand-ins for namespaces the scripts only import (behaviour trees, pathfinding, STL export, networking): empty declarations.
namespace BehaviorDesigner.Runtime { }
namespace BehaviorDesigner.Runtime.Tasks { }
namespace Pathfinding { }
namespace Pathfinding.RVO { }
namespace Parabox.Stl { }
namespace UnityEngine.Networking { }
