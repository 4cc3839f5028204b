/*
 * Maps data records onto new T objects by assuming each writable property has a column of the same
 * name. Repo<T> uses Map for single rows and MapList for whole result sets.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Repository
{
    public class Mapper<T> where T : new()
    {
        /// <summary>
        /// Maps each property name to a column name. The two are always identical because CreateMap
        /// adds each name as both key and value.
        /// </summary>
        private Dictionary<string, string> _mappings { get; set; }

        public Mapper()
        {
            _mappings = CreateMap();
        }

        /// <summary>
        /// Columns holding DBNull are skipped, so their properties keep the default from new T(). A
        /// missing column makes the reader's indexer throw. SetValue throws if the column's .NET
        /// type differs from the property type, for example a bigint column read into an int
        /// property.
        /// </summary>
        public T Map(IDataRecord record)
        {
            var item = new T();
            var type = item.GetType();

            foreach (var kvp in this._mappings)
            {
                var prop = type.GetProperty(kvp.Key);

                if (record[kvp.Value] != DBNull.Value)
                {
                    prop.SetValue(item, record[kvp.Value], null);
                }
            }

            return item;
        }

        /// <summary>
        /// Reads until the end of the result and closes the reader, so callers must not reuse it
        /// afterwards.
        /// </summary>
        public List<T> MapList(IDataReader reader)
        {
            var items = new List<T>();

            while (reader.Read())
            {
                items.Add(Map(reader));
            }

            reader.Close();
            return items;

        }

        private Dictionary<string, string> CreateMap()
        {
            Dictionary<string, string> list = new Dictionary<string, string>();
            foreach (var property in typeof(T).GetProperties().Where(p => p.CanWrite))
            {
                list.Add(property.Name, property.Name);
            }
            return list;
        }
    }
}
