/*
 * Shows a random number on the attached TextMesh and replaces it after a random delay of minTime
 * to maxTime seconds, for as long as the object stays enabled.
 */
using Zaltanix.IdleMarket.Utils;

using System.Collections;
using System.Collections.Generic;

using UnityEngine;

namespace Zaltanix.IdleMarket.Generators
{
	public class ChangeShootingLabel : MonoBehaviour
	{
		[SerializeField] private float minTime = 2.5f;
		[SerializeField] private float maxTime = 3.5f;

		private TextMesh label;

		void Awake()
		{
			label = GetComponent<TextMesh>();
		}

		void OnEnable()
		{
			//inicializo la corrutina que cambia el texto
			if (label != null)
			{
				// The coroutine is started by its string name, so it can only be stopped by the
				// same name in OnDisable; without a TextMesh it never starts.
				StartCoroutine("ChangeLabelValue");
			}
		}

		void OnDisable()
		{
			StopCoroutine("ChangeLabelValue");
		}

		IEnumerator ChangeLabelValue()
		{
			while (true)
			{
				float randomTime = Random.Range(minTime, maxTime);
				// The integer overload of Random.Range excludes its upper bound, so the label
				// shows 10 to 98.
				label.text = Random.Range(10, 99).ToString();

				yield return new WaitForSeconds(randomTime);
			}

		}


	}
}
