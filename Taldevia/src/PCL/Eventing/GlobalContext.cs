/*
 * Holds global event context as a dictionary seeded with the device model name under
 * "_dev_modelname". The copy constructor builds a new dictionary from the other instance's
 * entries.
 */
namespace Taldevia.PCL.Eventing
{
    sealed class GlobalContext
    {
        private const string DeviceModelNameKey = @"_dev_modelname";

        public Core.Serialization.TaldeviaDictionary Dictionary { get; }

        public bool IsEmpty()
        {
            return Dictionary.Count <= 0;
        }

        public GlobalContext(GlobalContext other)
        {
            Dictionary = new Core.Serialization.TaldeviaDictionary(other.Dictionary);
        }

        public GlobalContext(string deviceModelName)
        {
            Dictionary = new Core.Serialization.TaldeviaDictionary();
            // A null or empty name uses the single-argument Add instead of storing the blank text.
            if (string.IsNullOrEmpty(deviceModelName)) Dictionary.Add(DeviceModelNameKey);
            else Dictionary.Add(DeviceModelNameKey, deviceModelName);
        }

    }
}
