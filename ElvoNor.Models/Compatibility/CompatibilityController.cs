using System;
using System.Linq;
using ElvoNor.Core.Static;

namespace ElvoNor.Models.Compatibility
{
    /// <summary>
    /// Brings settings of older installer versions up to date when it is constructed.
    /// </summary>
    public class CompatibilityController
    {
        public CompatibilityController()
        {
            // Older versions stored the values under their mixed-case names.
            AIO_Registry.UpdateKeysToLowerCase(Enum.GetValues<AIO_Registry.AiORegistryKey>().ToList());
        }
    }
}
