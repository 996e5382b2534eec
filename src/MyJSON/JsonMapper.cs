/*
 * Reads JSON text into the project's JsonData (LitJSON's JsonMapper.ToObject shape).
 * Malformed text throws FormatException.
 */
using SimpleJSON;

namespace MyJSON
{
    public static class JsonMapper
    {
        public static JsonData ToObject(string json)
        {
            return new JsonData(JSONNode.Parse(json));
        }
    }
}
