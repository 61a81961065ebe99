/*
 * Controls a VIP person: the constructor forces the model's VIP flag and keeps the VIP view.
 * SpawnClient asks the view to place the person, then enters the VIP_PATH status; IsOnVIPZone
 * reads the view's flag.
 */
using System;
using Zaltanix.IdleMarket.Market;
using Zaltanix.IdleMarket.People;
using zaltanix.ui;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Zaltanix.IdleMarket.VIP
{
    public class PeopleVIPController : PeopleController
    {
        public PeopleVIPView view { get; private set; }
        public PeopleVIPController(
            MarketSystem marketSystem,
            PeopleModel model,
            PeopleVIPView view,
            PeopleSystem peopleSystem,
            VIPSystem vipSystem
            ): base(marketSystem, model, view, peopleSystem, vipSystem)
        {
            model.isVIP = true;
            this.view = view;
        }

        public bool IsOnVIPZone => view.IsOnVIPZone;

        public void GoToVIPZone(Action onFinished = null)
        {
            // Done by SpawnClient now
        }

        public void SpawnClient()
        {
            view.SpawnPerson();
            // The view is placed before the status changes, so the VIP_PATH status starts with the
            // person already at the VIP client point.
            EnterStatus(PeopleModel.eStatus.VIP_PATH);
        }

    }
}
