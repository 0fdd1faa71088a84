/*
 * Empty ScriptableObject base class that the definition assets here derive from.
 */
using UnityEngine;

namespace MicroTown
{
	public class EntityDefinition : ScriptableObject { }
}
