// Replaces the DarkRift networking library: the scene component that owns a DarkRiftClient.
using System;
using System.Collections.Concurrent;
using System.Net;
using DarkRift.Client;
using UnityEngine;

namespace DarkRift.Client.Unity
{
    /// <summary>Connects in the background from Start (so only once its object is active), raises
    /// MessageReceived on the main thread from Update in arrival order, and disconnects in OnDestroy.</summary>
    public class UnityClient : MonoBehaviour
    {
        /// <summary>Set by Awake.</summary>
        public static UnityClient Instance { get; private set; }

        public IPAddress Address { get; set; } = IPAddress.Loopback;
        public ushort Port { get; set; } = 4296;
        /// <summary>Exists from construction, so its RoundTripTime can be read at any time.</summary>
        public DarkRiftClient Client { get; } = new DarkRiftClient();
        public ushort ID => Client.ID;
        public ConnectionState ConnectionState => Client.ConnectionState;

        /// <summary>Raised on the main thread, from Update.</summary>
        public event EventHandler<MessageReceivedEventArgs> MessageReceived;

        // Work handed from the network threads to the main thread: received messages and log lines.
        private readonly ConcurrentQueue<System.Action> mainThread = new ConcurrentQueue<System.Action>();

        private void Awake()
        {
            Instance = this;
            Client.MessageReceived += (sender, e) => mainThread.Enqueue(() => Raise(e));
            Client.Disconnected += (sender, e) => mainThread.Enqueue(() => Debug.Log("Disconnected from server."));
        }

        private void Start() => ConnectInBackground(Address, Port);

        /// <summary>Connects in the background; the outcome is logged on the main thread.</summary>
        public void ConnectInBackground(IPAddress address, int port)
        {
            Debug.Log("Connecting to " + address + ":" + port + "...");
            Client.ConnectInBackground(address, port, error => mainThread.Enqueue(() => Debug.Log(error == null
                ? "Connected to " + address + ":" + port + " as client " + Client.ID + "."
                : "Could not connect to " + address + ":" + port + ": " + error.Message)));
        }

        public bool SendMessage(Message message, SendMode sendMode) => Client.SendMessage(message, sendMode);

        private void Update()
        {
            while (mainThread.TryDequeue(out System.Action action)) action();
        }

        // Each handler gets the event on its own, so one that throws is logged and the rest still run.
        private void Raise(MessageReceivedEventArgs e)
        {
            EventHandler<MessageReceivedEventArgs> handlers = MessageReceived;
            if (handlers == null) return;
            foreach (EventHandler<MessageReceivedEventArgs> handler in handlers.GetInvocationList())
            {
                try { handler(this, e); }
                catch (Exception exception) { Debug.LogError(exception); }
            }
        }

        private void OnDestroy()
        {
            Client.Disconnect();
            if (ReferenceEquals(Instance, this)) Instance = null;
        }
    }
}
