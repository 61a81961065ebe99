// Stand-in for zaltanix.coreserver.calls: server calls, their factories and the delivery of replies.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using Zenject;

namespace zaltanix.coreserver.calls
{
    /// <summary>
    /// A request to the game server: a command and string parameters. The JSON reply is populated
    /// into the call before the success callback runs.
    /// </summary>
    public abstract class CallBase
    {
        private readonly Dictionary<string, string> _parameters = new Dictionary<string, string>();

        protected string command;

        /// <summary>
        /// Code of the last failure (see zaltanix.ErrorCodes); 0 after a success.
        /// </summary>
        [JsonIgnore] public int errorCode;

        protected void AddParameter(string name, string value)
        {
            _parameters[name] = value;
        }

        /// <summary>
        /// Sends the call: the server takes it at once, and its reply is delivered on the next
        /// Engine tick, in sending order.
        /// </summary>
        public void Call(Action<CallBase> onSuccess, Action<CallBase> onError)
        {
            var reply = GameServer.Default.Handle(command, _parameters, out int code);
            ServerConnection.Send(() => Deliver(reply, code, onSuccess, onError));
        }

        private void Deliver(string reply, int code, Action<CallBase> onSuccess, Action<CallBase> onError)
        {
            errorCode = code;
            if (errorCode != 0)
            {
                onError?.Invoke(this);
                return;
            }

            JsonConvert.PopulateObject(reply, this);
            onSuccess?.Invoke(this);
        }
    }

    /// <summary>
    /// Zenject factory of one call type: each call is created and injected by the container.
    /// </summary>
    public class CallCreator<T> where T : CallBase
    {
        [Inject] private DiContainer _container;

        public T Create()
        {
            return _container.Instantiate<T>();
        }
    }

    /// <summary>
    /// Creates injected calls of any type.
    /// </summary>
    public class CallFactory
    {
        [Inject] private DiContainer _container;

        public T Create<T>() where T : CallBase
        {
            return _container.Instantiate<T>();
        }
    }

    /// <summary>
    /// Queues the replies of sent calls and delivers them when the engine ticks.
    /// </summary>
    internal static class ServerConnection
    {
        private static readonly Queue<Action> _pending = new Queue<Action>();

        static ServerConnection()
        {
            Engine.Ticked += Flush;
            // Replies still waiting when the engine resets belong to the forgotten scene.
            Engine.Resetting += _pending.Clear;
        }

        public static void Send(Action deliver)
        {
            _pending.Enqueue(deliver);
        }

        private static void Flush(float deltaTime)
        {
            // Replies to calls sent from a callback wait for the next tick.
            for (var count = _pending.Count; count > 0; count--)
            {
                _pending.Dequeue()();
            }
        }
    }
}
