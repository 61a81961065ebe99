/*
 * Relays animation events and mouse clicks on this object to optional callbacks, and skips any
 * callback that is unset.
 */
using UnityEngine;
using System;

namespace Zaltanix.IdleMarket.Cars
{
	public class CarAnimatorBinder : MonoBehaviour
	{
		public Animator Animator;
		public Action OnParkInFinished;
		public Action OnParkOutFinished;
		public Action OnClicked;

		public void FinishParkIn()
		{
			if(OnParkInFinished!=null)
				OnParkInFinished();
		}

		public void FinishParkOut()
		{
			if(OnParkOutFinished!=null)
				OnParkOutFinished();
		}

		/// <summary>
		/// Unity calls this when the mouse button goes down over this object's collider.
		/// </summary>
		void OnMouseDown()
		{
			if(OnClicked!=null)
				OnClicked();
		}
	}
}
