/*
 * Abstract base for MonoBehaviours that display one value of type T. Show stores the value, lets
 * the subclass render it through ShowInternal, then calls Refresh. Subclasses plug setup and event
 * wiring into the virtual Internal hooks, and the base tracks whether events are subscribed.
 */
using Zaltanix.Frameworks.Assertion.Systems;
using UnityEngine;
using Zenject;

namespace Zaltanix.IdleMarket.UI
{
	public abstract class DisplayerBase<T> : MonoBehaviour
	{
		public T model { get; private set; }

		public bool isSubscribedToEvents { get; private set; }

		[InjectOptional]
		protected IAssertionSystem Assert;

		public void Initialize()
		{
			InitializeInternal();
			SubscribeToEventsInternal();
		}

		public void SubscribeToEvents()
		{
			// A repeated SubscribeToEvents call unsubscribes first, so the subclass's handlers are
			// not added twice.
			if (isSubscribedToEvents)
			{
				UnSubscribeToEvents();
			}
			SubscribeToEventsInternal();
			isSubscribedToEvents = true;
		}

		public void UnSubscribeToEvents()
		{
			if (isSubscribedToEvents)
			{
				UnSubscribeToEventsInternal();
				isSubscribedToEvents = false;
			}
		}

		public void Show(T element)
		{
			if (Assert != null)
			{
				// The check runs only when an assertion system was injected; without one, a null
				// value is stored and passed on unchecked.
				Assert.IsNotEqual(element, null, "Trying to show a null value in displayer " + name);
			}
			model = element;
			ShowInternal(element);
			Refresh();
		}

		protected virtual void InitializeInternal()
		{
		}

		public virtual void Refresh()
		{
		}

		protected virtual void SubscribeToEventsInternal()
		{
		}

		protected virtual void UnSubscribeToEventsInternal()
		{
		}

		protected abstract void ShowInternal(T element);
	}
}
