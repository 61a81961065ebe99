/*
 * Switches the cabin's paired objects between two states. ActivateObject turns on the entry at an
 * index in activeObjects and turns off the entry at the same index in unactiveObjects, and
 * UnactivateObjects puts every entry of both arrays back. The level-0 cabin object is hidden each
 * time the component is enabled.
 */
using UnityEngine;

namespace Zaltanix.IdleMarket.Generators
{
	public class EmployeeCabin : MonoBehaviour
	{
		[SerializeField] public Transform[] seats;
		[SerializeField] public Transform[] activeObjects;
		[SerializeField] public Transform[] unactiveObjects;
		[SerializeField] private GameObject lvl0Cabin;

		public GameObject Lvl0Cabin
		{
			get
			{
				return lvl0Cabin;
			}
		}

		public void OnEnable()
		{
			//por defecto se desactiva
			if (lvl0Cabin != null)
			{
				lvl0Cabin.SetActive(false);
			}
		}

		public void ActivateObject(int index)
		{
			// Each array is length-checked on its own, so the two arrays may differ in length. An
			// index past the end of one array only affects the other.
			if (activeObjects != null && activeObjects.Length > index)
			{
				activeObjects[index].gameObject.SetActive(true);
			}

			if (unactiveObjects != null && unactiveObjects.Length > index)
			{
				unactiveObjects[index].gameObject.SetActive(false);
			}
		}

		public void UnactivateObjects()
		{
			if (activeObjects != null)
			{
				// Entries are not null-checked, so every slot in both arrays must be assigned.
				for (int i = 0; i < activeObjects.Length; ++i)
				{
					activeObjects[i].gameObject.SetActive(false);
				}
			}
			if (unactiveObjects != null)
			{
				for (int i = 0; i < unactiveObjects.Length; ++i)
				{
					unactiveObjects[i].gameObject.SetActive(true);
				}
			}
		}
	}
}
