/*
 * Drives one car through a small state machine. StartParking sends the car to a slot, and Tick
 * polls the view until parking ends. A coroutine on the market system then lets the passengers out
 * one by one. Once enough passengers report back, the car exits and is deleted through the car
 * system. The view's park-in and park-out callbacks tell the market's parking controller about
 * slot changes and hide the car while it is underground, and Dispose stops the coroutine and
 * returns the view to the gameplay pool.
 */
using System.Collections;
using Zaltanix.Util;
using Zaltanix.IdleMarket.Events;
using Zaltanix.IdleMarket.People;
using Zaltanix.IdleMarket.Pool;
using Zaltanix.Messaging;
using Zenject;
using Zaltanix.IdleMarket.Market;

namespace Zaltanix.IdleMarket.Cars
{
    public class CarController
    {
		public class Factory : Zenject.Factory<CarModel, CarView, CarController>
		{

		}

		/// <summary>
		/// A normal trip goes NONE, GOING_TO_PARKING, WAITING_TO_RETURN_PEOPLE, EXITTING, then back
		/// to NONE after deletion.
		/// </summary>
		protected enum eStatus
		{
			NONE,
			GOING_TO_PARKING,
			WAITING_TO_RETURN_PEOPLE,
			EXITTING
		}

		[Inject(Id="gameplay")]
		private GameObjectPool _gameplayerObjectPool;
		[Inject]
		private CarSystem _carSystem;
		[Inject]
		private PeopleSystem _peopleSystem;
		[Inject]
		private MarketSystem _marketSystem;

		RandomWaitForSeconds _randomWaitForSeconds = new RandomWaitForSeconds(new float[]
		{
			0.2f,
			0.3f,
			0.4f,
			0.5f,
			0.6f,
			0.7f
		});

		/// <summary>
		/// One event instance is reused: SetCar is called once per spawn run and SetPeople before
		/// each notification, so its fields change between notifications.
		/// </summary>
		PeopleSpawnedFromCarEvent _peopleSpawnEvent = new PeopleSpawnedFromCarEvent(null, null);

		//Injected
		[Inject] protected IMessageBus MessageBus { get; private set; }

		public CarModel Model { get; private set; }
		public CarView View { get; private set; }

		public bool IsCarParked
		{
			get
			{
				return View.IsCarParked;
			}
		}

		protected eStatus Status;
		/// <summary>
		/// Result of View.EnterParking. When it is false, the car and its passengers are deleted
		/// once the parking move finishes, instead of unloading.
		/// </summary>
		bool hasParking;

		UnityEngine.Coroutine coroutine;

		public CarController(CarModel model,CarView view)
		{
			Model = model;

			View = view;

			Status = eStatus.NONE;

			View.Initialize(Model);
			View.OnClicked = OnClickedEvent;

			View.OnParkInSlotFinished = OnParkInSlotFinished;
			View.OnParkOutOfSlotFinised = OnParkOutOfSlotFinished;
		}

		public void AssociateWithParkingSlot(int parkingSlotIndex)
		{
			Model.parkingSlotIndex = parkingSlotIndex;
		}

		public void BreakParkingSlotAssociation()
		{
			Model.parkingSlotIndex = CarModel.NO_PARKING_SLOT_INDEX;
		}

		public void StartParking()
		{
			Status = eStatus.GOING_TO_PARKING;
			View.SpawnCar();
			hasParking = View.EnterParking();
		}

		public void Dispose()
		{
			if(coroutine != null)
			{
				_marketSystem.StopCoroutine(coroutine);
			}
			View.Dispose();
			// The view's game object is handed back to the pool before View is cleared, because
			// this call reads it.
			_gameplayerObjectPool.unloadObject(View.gameObject);
			View = null;
			Model = null;
		}

		public void ForcePark()
		{
			View.ForcePark();
		}

		/// <summary>
		/// Unlike ForcePark, this skips the spawn coroutine: the car goes straight to the waiting
		/// state and every passenger is enabled at the slot at once.
		/// </summary>
		public void ForceParked()
		{
			View.ForcePark();
			Status =  eStatus.WAITING_TO_RETURN_PEOPLE;

			foreach(var people in Model.peopleInside)
			{
				people.EnablePerson(Model.parkingSlotIndex,this);
			}
		}

		/// <summary>
		/// Only the travel states need polling. WAITING_TO_RETURN_PEOPLE is left only through
		/// ExitParking, and NONE does nothing.
		/// </summary>
		public void Tick(float deltaTime)
		{
			switch(Status)
			{
				case eStatus.GOING_TO_PARKING:
				StateGoingToParking();
				break;
				case eStatus.EXITTING:
				StateExitting();
				break;
			}
		}

		protected virtual void StateExitting()
		{
			if(View.hasArrivedToZone)
			{
				_carSystem.DeleteCar(Model.id);
				Status = eStatus.NONE;
			}
		}

	   protected virtual void StateGoingToParking()
		{
			if(View.IsParkingFinished())
			{
				if(hasParking)
				{
					Status = eStatus.WAITING_TO_RETURN_PEOPLE;
					coroutine = _marketSystem.StartCoroutine(SpawnPeople());
				}
				else
				{
					PrepareDeleteCarAndPeople();
				}
			}
		}

		IEnumerator SpawnPeople()
		{
			_peopleSpawnEvent.SetCar(this);

			foreach(var people in Model.peopleInside)
			{
				yield return _randomWaitForSeconds.GetRandom();

				// Model is null after Dispose, so this ends the run if the car was removed during
				// a wait; a null passenger ends it too.
				if(people != null && Model != null)
				{
					people.StartFromCar(Model.parkingSlotIndex,this);

					_peopleSpawnEvent.SetPeople(people);

					MessageBus.Notify(_peopleSpawnEvent);
				}
				else
				{
					yield break;
				}
			}

			// Reached only after every passenger in the list has been started.
			SetOnlyReturnToCarFirstPeople();
		}

		/// <summary>
		/// Keeps only the first passenger tied to the car: the others get SetCarNull and are
		/// dropped from the list. With three passengers the list ends at one, so the first call to
		/// OnePeopleReturned (1 &gt;= 1) sends the car out.
		/// </summary>
		void SetOnlyReturnToCarFirstPeople()
		{
			if (Model != null && Model.peopleInside != null)
			{
				for (var i = 1; i < Model.peopleInside.Count; i++)
				{
					Model.peopleInside[i].SetCarNull();
				}

				Model.peopleInside.RemoveRange(1, Model.peopleInside.Count - 1);
			}
		}

		void PrepareDeleteCarAndPeople()
		{
			_carSystem.DeleteCar(Model.id);

			foreach(var people in Model.peopleInside)
			{
				if(people != null)
				{
					_peopleSystem.DeletePeople(people.GetId());
				}
			}
		}

		public void AddPeople(PeopleController newPeople)
		{
			Model.peopleInside.Add(newPeople);
		}

		/// <summary>
		/// Passengers who return before the list is trimmed are counted against its full size.
		/// </summary>
		public void OnePeopleReturned()
		{
			Model.returnedPeopleCount++;

			if (Model.returnedPeopleCount >= Model.peopleInside.Count)
			{
				ExitParking();
			}
		}

		public void ExitParking()
		{
			Status = eStatus.EXITTING;
			View.ExitParking();
		}

		protected virtual void OnClickedEvent(CarView clickedCarView)
		{

		}

		void OnParkInSlotFinished()
		{
			if (Model.IsParkingSlotUnderground)
			{
				_marketSystem.parkingController.OnCarEntersUndergroundParking(Model.undergroundParkingSlotIndex);
				View.VisualObject.SetActive(false);
			}
			else
			{
				_marketSystem.parkingController.OnCarParkInSurfaceSlotFinished(Model);
			}
		}

		void OnParkOutOfSlotFinished()
		{
			if (Model.IsParkingSlotUnderground)
			{
				_marketSystem.parkingController.OnCarLeavesUndergroundParking(Model.undergroundParkingSlotIndex);
				View.VisualObject.SetActive(true);
			}
			else
			{
				_marketSystem.parkingController.OnCarStartsParkingOutOfSurfaceSlot(Model);
			}
		}
    }
}
