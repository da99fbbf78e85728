// A stand-in for the ASP.NET SignalR 2 server, which no registry serves here: the members that this project calls.
using Nancy;
using Newtonsoft.Json;
using System;
using System.Dynamic;
using System.Linq;

namespace Microsoft.AspNet.SignalR
{
    public class Hub
    {
        public HubConnectionContext Clients;
    }

    public class HubConnectionContext : DynamicObject
    {
        internal string Hub;

        // Each call on All goes to every client.
        public dynamic All => this;

        public override bool TryInvokeMember(InvokeMemberBinder binder, object[] args, out object result)
        {
            // Instead of sending to connected clients as SignalR does, this stub writes the hub,
            // method and arguments to the console as one JSON line.
            Console.WriteLine(JsonConvert.SerializeObject(new { H = Hub, M = binder.Name, A = args }));
            result = null;
            return true;
        }
    }

    public class ConnectionManager
    {
        public dynamic GetHubContext<T>() => new { Clients = new HubConnectionContext { Hub = typeof(T).Name } };
    }

    public static class GlobalHost
    {
        public static readonly ConnectionManager ConnectionManager = new ConnectionManager();
    }

    public class HubModule : NancyModule
    {
        public HubModule()
            : base("/signalr")
        {
            Post["/{hub}/{method}"] = parameters =>
            {
                string name = parameters["hub"];
                Type type = typeof(Hub).Assembly.GetTypes().First(t => t.IsSubclassOf(typeof(Hub)) && t.Name == name);
                var hub = (Hub)Activator.CreateInstance(type);

                hub.Clients = new HubConnectionContext { Hub = name };
                type.GetMethod(parameters["method"]).Invoke(hub, JsonConvert.DeserializeObject<object[]>(Request.Body));
                return Response.AsText("");
            };
        }
    }
}
