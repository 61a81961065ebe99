// Stand-in for zaltanix.inapp: in-app items, the device store (billing) and purchases, which the server answers unpaid.
using System;
using System.Collections.Generic;
using System.Globalization;
using zaltanix.coreserver;
using zaltanix.coreserver.calls;
using zaltanix.coreserver.calls.inapp;
using Zenject;

namespace zaltanix.inapp
{
    /// <summary>
    /// An in-app item: its store SKU, a reference price and the resource it gives.
    /// </summary>
    public class InAppStaticModel
    {
        public string sku;
        public string icon;
        public string featured;
        public float pseudoprice;
        public string resource;
        public int amount;

        public string GetResourceType() => resource;

        public int GetResourceAmount() => amount;
    }

    /// <summary>
    /// A product as the device store lists it.
    /// </summary>
    public class NativeInApp
    {
        public string sku;
        /// <summary>
        /// Localized price text.
        /// </summary>
        public string price;
        public decimal priceValue;
    }

    /// <summary>
    /// The device store stand-in: lists every in-app item of the static data at its reference
    /// price.
    /// </summary>
    public class NativeInAppSystem
    {
        public readonly Dictionary<string, NativeInApp> nativeInApps = new Dictionary<string, NativeInApp>();

        public NativeInAppSystem()
        {
            foreach (var item in GameServer.Default.Data.inApps.Values)
            {
                var value = (decimal)item.pseudoprice;
                nativeInApps[item.sku] = new NativeInApp
                {
                    sku = item.sku,
                    priceValue = value,
                    price = value.ToString("0.00", CultureInfo.InvariantCulture) + " $"
                };
            }
        }
    }

    /// <summary>
    /// Buys in-app items: the server validates each purchase and answers with its result.
    /// </summary>
    public class InAppSystem
    {
        [Inject] private CallFactory _callFactory;

        /// <summary>
        /// onFinished always runs; a failed call reports result 2. The reply has put granted
        /// researches into the local player's game data first.
        /// </summary>
        public void Purchase(InAppStaticModel inApp, string placement, Action<CallInApp> onFinished)
        {
            var call = _callFactory.Create<CallInApp>();
            call.Sku = inApp.sku;
            call.Placement = placement;
            call.Call(reply => onFinished?.Invoke(call), reply =>
            {
                call.result = 2;
                onFinished?.Invoke(call);
            });
        }
    }
}
