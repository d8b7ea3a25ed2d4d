/*
 * Persists save records, each a Data subclass, as one JSON string per record in PlayerPrefs under
 * the record's Key(). Load creates every concrete subclass that has a parameterless constructor.
 * GetData serves from the same cache and falls back to PlayerPrefs, while SetData and Save write
 * records back. Field values are copied by reflection over the whole class chain.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;
using UnityEngine;

/// <summary>
/// 存档管理：每条记录（Data 子类）以 Key() 为键、以 JSON 存进 PlayerPrefs。
/// 存的是对象的全部实例字段（私有字段也存），不经过属性：属性的 setter 会存档、发事件。
/// 读回时只填存档里有的字段，其余保持构造时的默认值。
/// </summary>
public static class DataMgr
{
    /// <summary>
    /// IncludeFields lets field-based types nested inside a record serialize as well.
    /// </summary>
    private static readonly JsonSerializerOptions s_options = new JsonSerializerOptions { IncludeFields = true };
    private static Dictionary<string, Data> s_datas = new Dictionary<string, Data>();

    // 读取全部存档记录
    public static void Load()
    {
        s_datas.Clear();
        foreach (Type type in typeof(Data).Assembly.GetTypes())
        {
            if (type.IsAbstract || !type.IsSubclassOf(typeof(Data)) || type.GetConstructor(Type.EmptyTypes) == null)
                continue;
            Data data = (Data)Activator.CreateInstance(type);
            Read(data);
            // Two types that return the same Key() overwrite each other, and the later one in
            // reflection order stays.
            s_datas[data.Key()] = data;
        }
    }

    // 退出时写全部记录
    public static void Save()
    {
        foreach (Data data in s_datas.Values)
            PlayerPrefs.SetString(data.Key(), ToJson(data));
        PlayerPrefs.Save();
    }

    /// <summary>
    /// 已读入的记录；没读过时从 PlayerPrefs 读（没有存档则为默认值）。
    /// </summary>
    public static T GetData<T>() where T : Data, new()
    {
        // A fresh instance is built only to obtain the key, so Key() must give the same result on
        // a default-constructed object.
        T data = new T();
        Data cached;
        // If the record cached under this key has a different type, a freshly read T replaces it.
        if (s_datas.TryGetValue(data.Key(), out cached) && cached is T)
            return (T)cached;
        Read(data);
        s_datas[data.Key()] = data;
        return data;
    }

    // 立即保存一条记录
    public static void SetData<T>(T data) where T : Data
    {
        s_datas[data.Key()] = data;
        PlayerPrefs.SetString(data.Key(), ToJson(data));
        PlayerPrefs.Save();
    }

    private static string ToJson(Data data)
    {
        JsonObject json = new JsonObject();
        foreach (FieldInfo field in Fields(data.GetType()))
        {
            // Fields lists derived classes first, so when a base class declares a field with the
            // same name, the derived value is saved and the base value is not.
            if (!json.ContainsKey(field.Name))
                json[field.Name] = JsonSerializer.SerializeToNode(field.GetValue(data), field.FieldType, s_options);
        }
        return json.ToJsonString();
    }

    private static void Read(Data data)
    {
        string key = data.Key();
        if (!PlayerPrefs.HasKey(key))
            return;
        try
        {
            JsonObject json = JsonNode.Parse(PlayerPrefs.GetString(key)) as JsonObject;
            if (json == null)
                return;
            foreach (FieldInfo field in Fields(data.GetType()))
            {
                JsonNode node;
                if (json.TryGetPropertyValue(field.Name, out node))
                    field.SetValue(data, node == null ? null : node.Deserialize(field.FieldType, s_options));
            }
        }
        catch (Exception e)
        {
            // A corrupt save only logs a warning; fields set before the failure keep the values
            // already read.
            Debug.LogWarning("DataMgr: bad save for " + key + ": " + e.Message);
        }
    }

    // 类型及其基类的全部实例字段（派生类在前）
    private static List<FieldInfo> Fields(Type type)
    {
        List<FieldInfo> fields = new List<FieldInfo>();
        for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            fields.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly));
        return fields;
    }
}
