// Stand-in for JsonFx's JsonWriter and JsonWriterSettings (Pathfinding.Serialization.JsonFx):
// the writer hands the value on to System.Text.Json.
using System.Text;
using System.Text.Json;

namespace Pathfinding.Serialization.JsonFx
{
    public class JsonWriterSettings
    {
        public bool PrettyPrint;
    }

    public class JsonWriter
    {
        private readonly StringBuilder output;
        private readonly JsonWriterSettings settings;

        public JsonWriter(StringBuilder output, JsonWriterSettings settings)
        {
            this.output = output;
            this.settings = settings;
        }

        /// <summary>
        /// Appends the value as JSON to the output, indented when PrettyPrint is set.
        /// </summary>
        public void Write(object value)
        {
            output.Append(JsonSerializer.Serialize(value, new JsonSerializerOptions { WriteIndented = settings.PrettyPrint }));
        }
    }
}
