/*
 * Nancy module serving HTTP routes under /mechanical/ribbons for the buttons of one group within a
 * ribbon tab. GET checks the route values and a caption query value, then returns the buttons from
 * Utility.FetchButtons as JSON. DELETE and POST change nothing on the server itself: they
 * broadcast a delete or import request to every client connected to ButtonHub through SignalR.
 * ParseButtonsForResponse flattens ButtonModel objects into plain key/value dictionaries.
 */
using Melmedex.EngineeringData.Utilities;
using Microsoft.AspNet.SignalR;
using Nancy;
using System.Collections.Generic;

namespace Melmedex.EngineeringData.MechanicalRibbon
{
    public class RibbonModule : NancyModule
    {
        public RibbonModule()
            : base("/mechanical/ribbons")
        {
            // Checks run in order, so the first missing value decides the 400 message; for
            // example, a request missing both groupId and caption reports only the group.
            Get["/tabs/{tabId}/groups/{groupId}/buttons"] = parameters =>
            {
                string tabId = parameters["tabId"];
                string groupId = parameters["groupId"];
                // A dynamic query value; HasValue is false when the caption parameter is absent
                // from the query string.
                dynamic groupCaption = Request.Query.caption;

                if (string.IsNullOrEmpty(tabId))
                {
                    return Response.AsText("Ribbon tab caption should be provided.").WithStatusCode(HttpStatusCode.BadRequest);
                }
                else if (string.IsNullOrEmpty(groupId))
                {
                    return Response.AsText("Ribbon tab group name should be provided.").WithStatusCode(HttpStatusCode.BadRequest);
                }
                else if (!groupCaption.HasValue)
                {
                    return Response.AsText("Group caption name should be provided.").WithStatusCode(HttpStatusCode.BadRequest);
                }

                // FetchButtonsList returns null if any argument is empty, so the request ends in
                // the 400 below instead of an empty list.
                List<ButtonModel> buttons = FetchButtonsList(tabId, groupId, groupCaption.Value);

                if (buttons == null)
                {
                    return Response.AsText("No user buttons found.").WithStatusCode(HttpStatusCode.BadRequest);
                }

                // The status is passed to AsJson and then set again with WithStatusCode; both are
                // 200.
                return Response.AsJson(buttons, HttpStatusCode.OK).WithStatusCode(HttpStatusCode.OK);
            };

            Delete["/tabs/{tabId}/groups/{groupId}/buttons"] = parameters =>
            {
                string tabId = parameters["tabId"];
                string groupId = parameters["groupId"];
                dynamic buttonName = Request.Query.name;


                if (string.IsNullOrEmpty(tabId))
                {
                    return Response.AsText("Ribbon tab caption should be provided.").WithStatusCode(HttpStatusCode.BadRequest);
                }
                else if (string.IsNullOrEmpty(groupId))
                {
                    return Response.AsText("Ribbon tab group name should be provided.").WithStatusCode(HttpStatusCode.BadRequest);
                }
                else if (!buttonName.HasValue)
                {
                    return Response.AsText("Button name should be provided.").WithStatusCode(HttpStatusCode.BadRequest);
                }

                // GetHubContext lets code outside a hub push to hub clients, and Clients.All sends
                // the call to every connected client.
                var context = GlobalHost.ConnectionManager.GetHubContext<ButtonHub>();
                context.Clients.All.ReceiveDeleteButton(tabId, groupId, buttonName.Value);

                // The text confirms only that the broadcast was sent, and no status is set, so
                // Nancy's default applies.
                return Response.AsText("Button Removed...");
            };

            Post["/tabs/{tabId}/groups/{groupId}/buttons"] = parameters =>
            {
                string tabId = parameters["tabId"];
                string groupId = parameters["groupId"];

                if (string.IsNullOrEmpty(tabId))
                {
                    return Response.AsText("Ribbon tab caption should be provided.").WithStatusCode(HttpStatusCode.BadRequest);
                }
                else if (string.IsNullOrEmpty(groupId))
                {
                    return Response.AsText("Ribbon tab group name should be provided.").WithStatusCode(HttpStatusCode.BadRequest);
                }

                var context = GlobalHost.ConnectionManager.GetHubContext<ButtonHub>();
                // Only the tab and group ids are broadcast; this route does not read a request
                // body.
                context.Clients.All.ReceiveImportButton(tabId, groupId);

                return Response.AsText("User button import completed.").WithStatusCode(HttpStatusCode.OK);
            };
        }

        /// <summary>
        /// Guards every argument so Utility.FetchButtons is reached only with non-empty values.
        /// </summary>
        static List<ButtonModel> FetchButtonsList(string tabId, string groupId, string groupCaption)
        {
            if (string.IsNullOrEmpty(tabId) || string.IsNullOrEmpty(groupId)  || string.IsNullOrEmpty(groupCaption))
            {
                return null;
            }

            return Utility.FetchButtons(tabId, groupId, groupCaption);
        }

        /// <summary>
        /// Returns null for null input and an empty list for an empty one; otherwise each button
        /// becomes one dictionary with Name, Description, ImageBase64 and Script keys, in input
        /// order.
        /// </summary>
        static List<Dictionary<string, object>> ParseButtonsForResponse(List<ButtonModel>buttons)
        {
            if(buttons == null)
            {
                return null;
            }

            List<Dictionary<string, object>> list = new List<Dictionary<string, object>>();

            foreach (var button in buttons)
            {
                Dictionary<string, object> obj = new Dictionary<string, object> {
                    { "Name", button.Name },
                    { "Description", button.Description },
                    { "ImageBase64" , button.ImageBase64},
                    { "Script" , button.Script}
                };

                list.Add(obj);
            }

            return list;
        }
    }
}
