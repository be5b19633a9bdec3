// Stand-in for the deltaDNA SDK (namespace DeltaDNA: SDK, EventBuilder, ProductBuilder): the
// event builder collects the parameters and RecordEvent keeps each event.
using System.Collections.Generic;

namespace DeltaDNA
{
    public class SDK
    {
        public static readonly SDK Instance = new SDK();

        /// <summary>Every recorded event: its name and its parameters.</summary>
        public readonly List<KeyValuePair<string, EventBuilder>> Events = new List<KeyValuePair<string, EventBuilder>>();

        public void RecordEvent(string eventName, EventBuilder eventParams)
        {
            Events.Add(new KeyValuePair<string, EventBuilder>(eventName, eventParams));
        }
    }

    public class EventBuilder
    {
        public readonly Dictionary<string, object> Params = new Dictionary<string, object>();

        public EventBuilder AddParam(string key, object value)
        {
            Params[key] = value;
            return this;
        }
    }

    /// <summary>
    /// Products of a transaction: items, virtual currencies and a real currency.
    /// </summary>
    public class ProductBuilder
    {
        public ProductBuilder AddItem(string name, string type, int amount)
        {
            return this;
        }

        public ProductBuilder AddVirtualCurrency(string name, string type, int amount)
        {
            return this;
        }

        public ProductBuilder AddRealCurrency(string type, int amount)
        {
            return this;
        }
    }
}
