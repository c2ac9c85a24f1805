/*
 * Stores each setting as one KeyValueItem row keyed by name, written at once. SetDbValue puts a
 * value into the column that fits its type, while SetValue and GetValue round-trip other values as
 * JSON in StringValue. Both write through Store, which inserts or updates.
 */
using System;
using System.Threading.Tasks;
using Alvono.Base;
using Alvono.Forms.Interfaces;
using Lantetec.Domain.Data.Sqlite;
using Newtonsoft.Json;

namespace Lantetec.SelfCheckout
{
    /// <summary>GlobalState's base: settings kept as KeyValueItem rows. SetDbValue is the write side of GlobalState.GetDbValue
    /// (typed columns); GetValue/SetValue keep other values as JSON text.</summary>
    public class BaseSettings : BindableBase
    {
        private readonly IRepository<KeyValueItem> _storage;

        public BaseSettings(IRepository<KeyValueItem> storage)
        {
            _storage = storage;
        }

        /// <summary>Each value is stored as it is set: nothing is left to save.</summary>
        public Task SaveSettingsAsync() => Task.CompletedTask;

        protected bool SetDbValue(string key, object value)
        {
            var item = new KeyValueItem { Key = key };
            switch (value)
            {
                case int i: item.IntValue = i; break;
                // bool shares the int column: true is stored as 1, false as 0.
                case bool b: item.IntValue = b ? 1 : 0; break;
                case long l: item.LongValue = l; break;
                case decimal d: item.DecimalValue = d; break;
                case DateTime t: item.DateTimeValue = t; break;
                // null still writes a row for the key, with no value column set, replacing any
                // earlier value.
                case null: break;
                // Any other type, such as a string or an enum, goes in as its ToString text.
                default: item.StringValue = value.ToString(); break;
            }
            return Store(item);
        }

        protected T GetValue<T>(string key, T defaultValue = default)
        {
            var item = _storage.Find(key);
            // A missing row or null text gives defaultValue. Text written by SetDbValue is not
            // JSON-encoded, so a plain word there makes DeserializeObject throw.
            return item?.StringValue == null ? defaultValue : JsonConvert.DeserializeObject<T>(item.StringValue);
        }

        protected bool SetValue(string key, object value)
        {
            return Store(new KeyValueItem { Key = key, StringValue = value == null ? null : JsonConvert.SerializeObject(value) });
        }

        private bool Store(KeyValueItem item)
        {
            // The key is looked up first to choose Add or Update; true means the repository
            // returned an item.
            return (_storage.Find(item.Key) == null ? _storage.Add(item) : _storage.Update(item)) != null;
        }
    }
}
