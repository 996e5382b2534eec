/*
 * Reads JSON text into the project's JsonData (LitJSON's JsonMapper.ToObject shape).
 * Empty text gives an empty document, as LitJSON does; malformed text throws FormatException.
 */
using SimpleJSON;

namespace MyJSON
{
    public static class JsonMapper
    {
        public static JsonData ToObject(string json)
        {
            if (string.IsNullOrEmpty(json)) return new JsonData();
            return new JsonData(JSONNode.Parse(json));
        }
    }
}
