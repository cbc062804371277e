// Engine stand-in (not the real engine): the core object model. See README, "stubs".
// Every type is partial so that the pieces of the stand-in can live in separate files.
namespace UnityEngine
{
	public partial class Object { }
	public partial class GameObject : Object { }
	public partial class Component : Object { }
	public partial class Transform : Component { }
	public partial class Behaviour : Component { }
	public partial class MonoBehaviour : Behaviour { }
	public partial class ScriptableObject : Object { }
}
