/*
 * Loads a ribbon group's user buttons from UserButtons/<tab>/<group>/<caption>.json under the
 * working directory, and returns null when that file does not exist.
 */
using Melmedex.EngineeringData.MechanicalRibbon;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.IO;

namespace Melmedex.EngineeringData.Utilities
{
    internal static class Utility
    {
        public static List<ButtonModel> FetchButtons(string tabId, string groupId, string groupCaption)
        {
            string path = Path.Combine("UserButtons", tabId, groupId, groupCaption + ".json");

            return File.Exists(path) ? JsonConvert.DeserializeObject<List<ButtonModel>>(File.ReadAllText(path)) : null;
        }
    }
}
