// Stand-in for the deltaDNA SDK (namespace DeltaDNA: SDK, EventBuilder, ProductBuilder): the
// builders collect the parameters and RecordEvent keeps each event.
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
        public readonly Dictionary<string, object> Products = new Dictionary<string, object>();

        public ProductBuilder AddItem(string name, string type, int amount)
        {
            return AddTo("items", new Dictionary<string, object> { { "itemName", name }, { "itemType", type }, { "itemAmount", amount } });
        }

        public ProductBuilder AddVirtualCurrency(string name, string type, int amount)
        {
            return AddTo("virtualCurrencies", new Dictionary<string, object> { { "virtualCurrencyName", name }, { "virtualCurrencyType", type }, { "virtualCurrencyAmount", amount } });
        }

        public ProductBuilder AddRealCurrency(string type, int amount)
        {
            Products["realCurrency"] = new Dictionary<string, object> { { "realCurrencyType", type }, { "realCurrencyAmount", amount } };
            return this;
        }

        private ProductBuilder AddTo(string list, Dictionary<string, object> entry)
        {
            if (!Products.ContainsKey(list))
                Products[list] = new List<Dictionary<string, object>>();
            ((List<Dictionary<string, object>>)Products[list]).Add(entry);
            return this;
        }
    }
}
