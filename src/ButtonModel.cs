/*
 * Holds a button's name, description, image text and script as plain public fields.
 */
namespace Melmedex.EngineeringData.MechanicalRibbon
{
    internal class ButtonModel
    {
        public string Name;
        public string Description;
        public string ImageBase64;
        public string Script;
    }
}
