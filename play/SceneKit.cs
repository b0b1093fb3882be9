// The host's reading of scene files: helpers that create objects and set their serialized
// fields as a scene or asset file would.
using System;
using System.Reflection;
using UnityEngine;

namespace Play
{
    public static class SceneKit
    {
        private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        /// <summary>A new game object holding one component.</summary>
        public static T New<T>(string name, Transform parent = null) where T : Component
        {
            var go = new GameObject(name);
            if (parent) go.transform.SetParent(parent, false);
            return go.GetComponent<T>() ?? go.AddComponent<T>();
        }

        /// <summary>Adds a component to the object.</summary>
        public static T Add<T>(this Component owner) where T : Component => owner.gameObject.AddComponent<T>();

        /// <summary>Sets a serialized field by name, as the scene file's value.</summary>
        public static T Set<T>(this T target, string field, object value)
        {
            for (var type = target.GetType(); type is not null; type = type.BaseType)
            {
                var f = type.GetField(field, Flags | BindingFlags.DeclaredOnly)
                        ?? type.GetField($"<{field}>k__BackingField", Flags | BindingFlags.DeclaredOnly);
                if (f is null) continue;
                f.SetValue(target, value);
                return target;
            }
            throw new MissingFieldException(target.GetType().Name, field);
        }

        /// <summary>Reads a field by name, for the status line.</summary>
        public static object Get(this object target, string field)
        {
            for (var type = target.GetType(); type is not null; type = type.BaseType)
            {
                var f = type.GetField(field, Flags | BindingFlags.DeclaredOnly);
                if (f is not null) return f.GetValue(target);
            }
            throw new MissingFieldException(target.GetType().Name, field);
        }

        /// <summary>An asset of the project, made with the values its file would hold.</summary>
        public static T Asset<T>(string name, params (string field, object value)[] values) where T : ScriptableObject
        {
            var asset = ScriptableObject.CreateInstance<T>();
            asset.name = name;
            foreach (var (field, value) in values) asset.Set(field, value);
            return asset;
        }
    }
}
