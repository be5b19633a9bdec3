// Stand-in for MiniJSON's Json class: Deserialize hands the text on to System.Text.Json.
using System.Collections.Generic;
using System.Text.Json;

public static class Json
{
    /// <summary>
    /// An object comes back as Dictionary&lt;string, object&gt;, an array of objects as
    /// List&lt;Dictionary&lt;string, object&gt;&gt;, any other array as List&lt;object&gt;, whole numbers
    /// as long, other numbers as double. Null or malformed text gives null.
    /// </summary>
    public static object Deserialize(string json)
    {
        if (json == null)
            return null;
        try
        {
            using (JsonDocument document = JsonDocument.Parse(json))
                return ToObject(document.RootElement);
        }
        catch (JsonException)
        {
            return null;
        }
    }

    static object ToObject(JsonElement element)
    {
        switch (element.ValueKind)
        {
            case JsonValueKind.Object:
                Dictionary<string, object> dictionary = new Dictionary<string, object>();
                foreach (JsonProperty property in element.EnumerateObject())
                    dictionary[property.Name] = ToObject(property.Value);
                return dictionary;
            case JsonValueKind.Array:
                List<object> list = new List<object>();
                bool allObjects = true;
                foreach (JsonElement item in element.EnumerateArray())
                {
                    list.Add(ToObject(item));
                    allObjects &= item.ValueKind == JsonValueKind.Object;
                }
                if (!allObjects)
                    return list;
                return list.ConvertAll(item => (Dictionary<string, object>)item);
            case JsonValueKind.String:
                return element.GetString();
            case JsonValueKind.Number:
                long whole;
                if (element.TryGetInt64(out whole))
                    return whole;
                return element.GetDouble();
            case JsonValueKind.True:
                return true;
            case JsonValueKind.False:
                return false;
            default:
                return null;
        }
    }
}
