/*
 * Relays SignalR messages: each hub method forwards its arguments unchanged to the matching
 * Receive method on every connected client, the caller included, and keeps no state.
 */
namespace Melmedex.EngineeringData.MechanicalRibbon
{
    public class ButtonHub : Microsoft.AspNet.SignalR.Hub
    {
        public void SendCreateButton(string tabId, string groupId, string buttonsOldName, string buttonName, 
            string image, string imageName, string description, string code)
        {
            Clients.All.ReceiveCreateButton(tabId, groupId, buttonsOldName, buttonName, image, imageName, description, code);
        }

        public void SendBringEditorViewToTop()
        {
            Clients.All.ReceiveBringEditorViewToTop();
        }

        public void SendExportButton(string buttonName, string image, string description, string code)
        {
            Clients.All.ReceiveExportButton(buttonName, image, description, code);
        }

        /// <summary>
        /// Despite its name, this returns nothing to the caller; the JSON string is broadcast like
        /// the other messages.
        /// </summary>
        public void GetImportedUserButtonFileInfo(string buttonJsonRep)
        {
            Clients.All.ReceiveImportedUserButtonFileInfo(buttonJsonRep);
        }
    }
}
