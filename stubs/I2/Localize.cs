// Stand-in for I2 Localization: the I2.Loc namespace. The game's only use of it is the
// `using I2.Loc;` in src/Spinny.cs, which calls nothing from it, so the namespace holds just the
// Localize component, empty.
using UnityEngine;

namespace I2.Loc
{
	public class Localize : MonoBehaviour
	{
	}
}
