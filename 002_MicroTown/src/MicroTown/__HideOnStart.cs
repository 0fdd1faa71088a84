/*
 * Turns its own GameObject off in Awake, so it starts out hidden.
 */
using UnityEngine;

namespace MicroTown
{
	public class __HideOnStart : MonoBehaviour
	{
		private void Awake()
		{
			gameObject.SetActive(false);
		}
	}
}
