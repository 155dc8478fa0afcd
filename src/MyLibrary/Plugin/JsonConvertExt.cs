/*
 * Deserializes a JSON string into T through Json.NET's JsonConvert.
 */
using Newtonsoft.Json;

namespace MyLibrary.Plugin
{
    public static class JsonConvertExt
    {
        public static T GetDeserializeData<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }
    }
}
