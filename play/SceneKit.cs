// The host's reading of scene files: helpers that create objects and set their serialized
// fields as a scene or asset file would.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using FMODUnity;
using Stubs;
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

        /// <summary>Sets several serialized fields, as the scene file's values.</summary>
        public static T Set<T>(this T target, params (string field, object value)[] values)
        {
            foreach (var (field, value) in values) target.Set(field, value);
            return target;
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

        /// <summary>
        /// A clips asset as the editor bakes it: each AnimationClip field holds a clip named after the
        /// field in PascalCase, of its listed length (else defaultLength), looping when listed; then
        /// OnValidate stores the clips' hashes and lengths.
        /// </summary>
        public static T Clips<T>(string name, float defaultLength, string[] looping, params (string field, float length)[] lengths)
            where T : ScriptableObject
        {
            var asset = Asset<T>(name);
            var given = lengths.ToDictionary(l => l.field, l => l.length);
            foreach (var f in FieldsOf(typeof(T), typeof(AnimationClip)))
            {
                var field = MemberName(f);
                var clip = AnimationClip.Create(char.ToUpperInvariant(field[0]) + field.Substring(1),
                    given.TryGetValue(field, out var length) ? length : defaultLength);
                clip.isLooping = looping.Contains(field);
                f.SetValue(asset, clip);
            }
            Engine.SendMessage(asset, "OnValidate");
            return asset;
        }

        /// <summary>An animator controller holding every clip of a clips asset (its states are the clips' names).</summary>
        public static RuntimeAnimatorController Controller(ScriptableObject clips) => new RuntimeAnimatorController
        {
            name = clips.name,
            animationClips = FieldsOf(clips.GetType(), typeof(AnimationClip))
                .Select(f => (AnimationClip)f.GetValue(clips)).Where(c => c).ToArray(),
        };

        /// <summary>An audio events asset whose every EventReference field names the event "prefix/FieldName".</summary>
        public static T AudioEvents<T>(string name, string prefix) where T : ScriptableObject
        {
            var asset = Asset<T>(name);
            foreach (var f in FieldsOf(typeof(T), typeof(EventReference)))
                f.SetValue(asset, EventReference.Find($"{prefix}/{MemberName(f)}"));
            return asset;
        }

        private static IEnumerable<FieldInfo> FieldsOf(Type type, Type fieldType)
        {
            for (var t = type; t is not null; t = t.BaseType)
                foreach (var f in t.GetFields(Flags | BindingFlags.DeclaredOnly))
                    if (f.FieldType == fieldType) yield return f;
        }

        /// <summary>The field's name, or its property's for an auto-property backing field.</summary>
        private static string MemberName(FieldInfo f) =>
            f.Name.StartsWith("<") ? f.Name.Substring(1, f.Name.IndexOf('>') - 1) : f.Name;
    }
}
