/*
 * Integration tests that start the self-hosted server once on port 18080 from the static
 * constructor, send real HTTP requests, and compare each reply as "status body". Each test
 * instance points console output at its own StringWriter, because the SignalR stub reports each
 * client broadcast as a JSON line on the console. AssertSent checks that capture. xUnit builds a
 * new instance for each test, so the capture starts empty every time.
 */
using Nancy.Hosting.Self;
using System;
using System.IO;
using System.Net.Http;
using Xunit;

namespace Melmedex.EngineeringData.Tests
{
    public class RibbonModuleTests
    {
        const string Server = "http://localhost:18080/";
        const string Buttons = Server + "mechanical/ribbons/tabs/Mech/groups/Tools/buttons";
        readonly StringWriter clients = new StringWriter();

        static RibbonModuleTests()
        {
            new NancyHost(new Uri(Server)).Start();
        }

        public RibbonModuleTests()
        {
            Console.SetOut(clients);
        }

        static string Send(string method, string url, string body = null)
        {
            // A null body sends no content, as the GET and DELETE calls do, while every POST call
            // passes a string.
            var request = new HttpRequestMessage(new HttpMethod(method), url) { Content = body == null ? null : new StringContent(body) };
            HttpResponseMessage response = new HttpClient().SendAsync(request).Result;
            return (int)response.StatusCode + " " + response.Content.ReadAsStringAsync().Result;
        }

        void AssertSent(string method, string arguments)
        {
            // The whole capture must be exactly one broadcast line, so any other console output
            // during the test fails it.
            Assert.Equal("{\"H\":\"ButtonHub\",\"M\":\"" + method + "\",\"A\":" + arguments + "}\n", clients.ToString());
        }

        [Fact]
        public void GetListsTheButtonsOfTheGroupFile()
        {
            string buttons = "[{\"Name\":\"Bolt\",\"Description\":\"M8\",\"ImageBase64\":\"iVB\",\"Script\":\"b\"},"
                + "{\"Name\":\"Nut\",\"Description\":null,\"ImageBase64\":\"iVC\",\"Script\":\"n\"}]";
            Directory.CreateDirectory("UserButtons/Mech/Tools");
            File.WriteAllText("UserButtons/Mech/Tools/Std Parts.json", buttons);

            // The caption arrives as "Std Parts", so the request reads the
            // UserButtons/Mech/Tools/Std Parts.json file written above and must return its text
            // unchanged.
            Assert.Equal("200 " + buttons, Send("GET", Buttons + "?caption=Std%20Parts"));
            Assert.Equal("400 No user buttons found.", Send("GET", Buttons + "?caption=Other"));
            Assert.Equal("400 Group caption name should be provided.", Send("GET", Buttons));
        }

        [Fact]
        public void DeleteTellsEveryClientTheButtonName()
        {
            Assert.Equal("400 Button name should be provided.", Send("DELETE", Buttons));
            Assert.Equal("200 Button Removed...", Send("DELETE", Buttons + "?name=Bolt"));
            AssertSent("ReceiveDeleteButton", "[\"Mech\",\"Tools\",\"Bolt\"]");
        }

        [Fact]
        public void PostTellsEveryClientTheGroup()
        {
            // Removing "Tools" leaves an empty group segment, groups//buttons, which the route
            // pattern still matches, so the request reaches the module with an empty group name
            // and must be refused with 400.
            Assert.Equal("400 Ribbon tab group name should be provided.", Send("POST", Buttons.Replace("Tools", ""), ""));
            Assert.Equal("200 User button import completed.", Send("POST", Buttons, ""));
            AssertSent("ReceiveImportButton", "[\"Mech\",\"Tools\"]");
        }

        [Theory]
        [InlineData("SendCreateButton", "ReceiveCreateButton", "[\"a\",\"b\",\"c\",\"d\",\"e\",\"f\",\"g\",\"h\"]")]
        [InlineData("SendBringEditorViewToTop", "ReceiveBringEditorViewToTop", "[]")]
        [InlineData("SendExportButton", "ReceiveExportButton", "[\"a\",\"b\",\"c\",\"d\"]")]
        [InlineData("GetImportedUserButtonFileInfo", "ReceiveImportedUserButtonFileInfo", "[\"{\\\"Name\\\":1}\"]")]
        public void HubMethodsRelayTheirArgumentsToEveryClient(string method, string receive, string arguments)
        {
            // The argument array is sent as the request body and spread over the hub method's
            // parameters, and the same array must come back in the broadcast.
            Send("POST", Server + "signalr/ButtonHub/" + method, arguments);
            AssertSent(receive, arguments);
        }
    }
}
