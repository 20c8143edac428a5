using Newtonsoft.Json;

namespace TelriLia
{
    /// <summary>
    ///     Turns the data packets into the JSON text that is sent over the network
    /// </summary>
    public static class DatabaseSerializer
    {
        public static string ConvertToJson(object item)
        {
            return JsonConvert.SerializeObject(item);
        }
    }
}
