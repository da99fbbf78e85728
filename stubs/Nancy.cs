// A stand-in for Nancy 1.x, which no registry serves here: the members that this project calls.
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace Nancy
{
    /// <summary>
    /// Only four codes exist in this stub, while Nancy's HttpStatusCode lists many more.
    /// </summary>
    public enum HttpStatusCode
    {
        OK = 200,
        BadRequest = 400,
        NotFound = 404,
        InternalServerError = 500
    }

    public class Response
    {
        public HttpStatusCode StatusCode = HttpStatusCode.OK;
        public string ContentType;
        public string Body;

        public Response WithStatusCode(HttpStatusCode statusCode)
        {
            StatusCode = statusCode;
            return this;
        }

        public Response AsText(string text) => new Response { ContentType = "text/plain", Body = text };

        public Response AsJson(object model, HttpStatusCode statusCode) =>
            new Response { ContentType = "application/json", Body = JsonConvert.SerializeObject(model), StatusCode = statusCode };
    }

    public class DynamicDictionary : DynamicObject
    {
        internal NameValueCollection Values;

        public override bool TryGetMember(GetMemberBinder binder, out object result)
        {
            result = new { HasValue = Values[binder.Name] != null, Value = Values[binder.Name] };
            return true;
        }
    }

    public class RouteBuilder : Dictionary<string, Func<dynamic, dynamic>>
    {
    }

    public class NancyModule
    {
        internal readonly string ModulePath;
        public readonly RouteBuilder Get = new RouteBuilder(), Delete = new RouteBuilder(), Post = new RouteBuilder();
        public readonly Response Response = new Response();
        public dynamic Request;

        public NancyModule(string modulePath)
        {
            ModulePath = modulePath;
        }

        internal RouteBuilder Routes(string method) =>
            method == "GET" ? Get : method == "DELETE" ? Delete : method == "POST" ? Post : new RouteBuilder();
    }
}

namespace Nancy.Hosting.Self
{
    public class NancyHost
    {
        readonly HttpListener listener = new HttpListener();

        public NancyHost(Uri baseUri)
        {
            listener.Prefixes.Add(baseUri.ToString());
        }

        public void Start()
        {
            listener.Start();
            Task.Run(() =>
            {
                while (true)
                {
                    HttpListenerContext context = listener.GetContext();
                    Task.Run(() => Serve(context));
                }
            });
        }

        static void Serve(HttpListenerContext context)
        {
            Response response;

            try
            {
                response = Dispatch(context.Request) ?? new Response { StatusCode = HttpStatusCode.NotFound };
            }
            catch (Exception e)
            {
                response = new Response { StatusCode = HttpStatusCode.InternalServerError, Body = e.GetBaseException().Message };
            }

            context.Response.StatusCode = (int)response.StatusCode;
            context.Response.ContentType = response.ContentType;
            context.Response.Close(Encoding.UTF8.GetBytes(response.Body ?? ""), false);
        }

        // Runs the first route that matches; each {name} takes one path segment.
        static Response Dispatch(HttpListenerRequest request)
        {
            foreach (NancyModule module in typeof(NancyModule).Assembly.GetTypes().Where(t => t.IsSubclassOf(typeof(NancyModule))).Select(Activator.CreateInstance))
            {
                foreach (var route in module.Routes(request.HttpMethod))
                {
                    var regex = new Regex("^" + Regex.Replace(module.ModulePath + route.Key, @"{(\w+)}", "(?<$1>[^/]*)") + "$");
                    Match match = regex.Match(request.Url.AbsolutePath);

                    if (match.Success)
                    {
                        // Body is read once into a string here, whereas Nancy's Request.Body is a
                        // stream.
                        module.Request = new { Query = new DynamicDictionary { Values = request.QueryString }, Body = new StreamReader(request.InputStream).ReadToEnd() };
                        // Route parameters arrive as a plain dictionary of unescaped strings that
                        // also holds the whole-match group "0", whereas Nancy passes a
                        // DynamicDictionary.
                        return route.Value(regex.GetGroupNames().ToDictionary(name => name, name => Uri.UnescapeDataString(match.Groups[name].Value)));
                    }
                }
            }

            return null;
        }
    }
}
