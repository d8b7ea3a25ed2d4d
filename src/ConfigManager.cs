/*
 * Loads every concrete ConfigBase subclass as a table from a JSON file named after the class,
 * using reflection to create the rows and to set public fields whose names match JSON property
 * names. Tables live in a dictionary keyed by type. Rows reaches them through the Singleton
 * instance and never returns null, so the data managers can scan without checks. A reload replaces
 * each table array, and the caching managers detect this by reference.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using CodeTitans.JSon;
using UnityEngine;

/// <summary>
/// 配置表管理：每个 ConfigBase 子类一张表，文件为 StreamingAssets/&lt;类名&gt;.json（行数组，字段按名字）。
/// </summary>
public class ConfigManager
{
    private Dictionary<Type, Array> m_tables = new Dictionary<Type, Array>();

    /// <summary>
    /// 读取 folder 下所有配置表；没有文件的表为空。
    /// </summary>
    public void LoadAll(string folder)
    {
        // Clearing first means that a table whose file has disappeared since the last load reads
        // as empty instead of stale.
        m_tables.Clear();
        foreach (Type type in typeof(ConfigBase).Assembly.GetTypes())
        {
            // Only types in the assembly that declares ConfigBase are scanned.
            if (type.IsAbstract || !type.IsSubclassOf(typeof(ConfigBase)))
                continue;
            string path = Path.Combine(folder, type.Name + ".json");
            if (!File.Exists(path))
                continue;
            m_tables[type] = ReadTable(type, File.ReadAllText(path));
        }
    }

    public T[] GetAllConfig<T>() where T : ConfigBase
    {
        Array rows;
        if (m_tables.TryGetValue(typeof(T), out rows))
            return (T[])rows;
        return null;
    }

    /// <summary>
    /// 表 T 的全部行；未加载时为空数组。
    /// </summary>
    public static T[] Rows<T>() where T : ConfigBase
    {
        T[] rows = Singleton<ConfigManager>.Instance != null ? Singleton<ConfigManager>.Instance.GetAllConfig<T>() : null;
        return rows ?? new T[0];
    }

    private static Array ReadTable(Type type, string text)
    {
        IJSonObject json = new JSonReader().ReadAsJSonObject(text);
        // The JSON root must be an array of row objects, and its length sizes the row array.
        Array rows = Array.CreateInstance(type, json.Count);
        for (int i = 0; i < json.Count; i++)
        {
            IJSonObject item = json[i];
            object row = Activator.CreateInstance(type);
            foreach (string name in item.Names)
            {
                // JSON names with no matching public instance field are skipped, and fields absent
                // from the JSON keep their declared defaults.
                FieldInfo field = type.GetField(name, BindingFlags.Public | BindingFlags.Instance);
                if (field != null)
                    field.SetValue(row, ReadValue(field.FieldType, item[name]));
            }
            rows.SetValue(row, i);
        }
        return rows;
    }

    private static object ReadValue(Type type, IJSonObject value)
    {
        if (type == typeof(int))
            return value.Int32Value;
        if (type == typeof(float))
            return value.SingleValue;
        if (type == typeof(double))
            return value.DoubleValue;
        if (type == typeof(string))
            return value.StringValue;
        if (type.IsArray)
        {
            Type elem = type.GetElementType();
            // A non-array JSON value for an array field becomes an empty array instead of an
            // error.
            int count = value.IsArray ? value.Count : 0;
            Array array = Array.CreateInstance(elem, count);
            for (int i = 0; i < count; i++)
                array.SetValue(ReadValue(elem, value[i]), i);
            return array;
        }
        if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
        {
            Type elem = type.GetGenericArguments()[0];
            IList list = (IList)Activator.CreateInstance(type);
            int count = value.IsArray ? value.Count : 0;
            for (int i = 0; i < count; i++)
                list.Add(ReadValue(elem, value[i]));
            return list;
        }
        // Any other field type is logged, and the reader returns null for it.
        Debug.LogError("ConfigManager: unsupported field type " + type);
        return null;
    }
}
