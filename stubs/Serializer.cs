// Stand-in for Unity's serializer, as a scene load and Instantiate leave fields: serialized fields
// (public or [SerializeField], not static, readonly or [NonSerialized]) of [Serializable] class types are
// never null, strings are "" and arrays empty; a clone copies serialized fields deep, pointing references
// inside the copied hierarchy at their copies, and every other field keeps its initializer.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    static class Serializer
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (; type != null && type != typeof(object); type = type.BaseType)
            {
                bool engineType = type.Namespace != null && type.Namespace.StartsWith("UnityEngine");
                foreach (FieldInfo field in type.GetFields(Fields))
                {
                    // Backing fields of auto-properties are skipped here even when marked [field:
                    // SerializeField], unlike Unity, which serializes such fields.
                    if (field.IsInitOnly || field.IsLiteral || field.IsDefined(typeof(NonSerializedAttribute)) || field.IsDefined(typeof(CompilerGeneratedAttribute)))
                    {
                        continue;
                    }
                    if ((engineType || field.IsPublic || field.IsDefined(typeof(SerializeField))) && IsSerializable(field.FieldType))
                    {
                        yield return field;
                    }
                }
            }
        }

        static bool IsSerializable(Type type)
        {
            if (type.IsArray)
            {
                return type.GetArrayRank() == 1 && !type.GetElementType().IsArray && IsSerializable(type.GetElementType());
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                return IsSerializable(type.GetGenericArguments()[0]);
            }
            // Any struct passes this test, unlike Unity, which serializes a custom struct only
            // when it is marked [Serializable].
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || type.IsValueType
                || typeof(Object).IsAssignableFrom(type) || (type.IsClass && type.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(type));
        }

        static bool IsPlainClass(Type type) => type.IsClass && type != typeof(string) && !type.IsArray && !typeof(Object).IsAssignableFrom(type) && !type.IsGenericType;

        internal static void FillDefaults(object target, int depth)
        {
            // Filling stops once nesting passes depth 7, while Unity's serializer goes down to a
            // depth limit of 10.
            if (depth > 7)
            {
                return;
            }
            foreach (FieldInfo field in SerializedFields(target.GetType()))
            {
                Type type = field.FieldType;
                object value = field.GetValue(target);
                if (value == null)
                {
                    if (type == typeof(string))
                    {
                        value = "";
                    }
                    else if (type.IsArray)
                    {
                        value = Array.CreateInstance(type.GetElementType(), 0);
                    }
                    else if (type.IsGenericType)
                    {
                        value = Activator.CreateInstance(type);
                    }
                    else if (IsPlainClass(type))
                    {
                        value = New(type);
                    }
                    field.SetValue(target, value);
                }
                if (value != null && IsPlainClass(type))
                {
                    FillDefaults(value, depth + 1);
                }
            }
        }

        static object New(Type type)
        {
            return type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(type, true)
                : RuntimeHelpers.GetUninitializedObject(type);
        }

        internal static GameObject Clone(GameObject original, Transform parent, Vector3 position, Quaternion rotation, out Dictionary<Object, Object> map)
        {
            map = new Dictionary<Object, Object>();
            List<(Component, Component)> pairs = new List<(Component, Component)>();
            Engine.loadingDepth++;
            GameObject clone;
            try
            {
                clone = CloneTree(original, map, pairs);
                clone.name = original.name + "(Clone)";
                foreach ((Component source, Component copy) in pairs)
                {
                    CopyFields(source, copy, map);
                }
                clone.transform.SetParent(parent, false);
                clone.transform.SetPositionAndRotation(position, rotation);
            }
            finally
            {
                Engine.loadingDepth--;
            }
            if (clone.activeInHierarchy)
            {
                Engine.Activate(clone);
            }
            return clone;
        }

        static GameObject CloneTree(GameObject original, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            GameObject clone = new GameObject(original.name) { tag = original.tag, layer = original.layer };
            clone.activeSelfValue = original.activeSelfValue;
            map[original] = clone;
            map[original.transform] = clone.transform;
            clone.transform.localPosition = original.transform.localPosition;
            clone.transform.localRotation = original.transform.localRotation;
            clone.transform.localScale = original.transform.localScale;
            foreach (Component component in original.components)
            {
                if (component is Transform)
                {
                    continue;
                }
                Component copy = (Component)Activator.CreateInstance(component.GetType(), true);
                if (component is Behaviour behaviour)
                {
                    ((Behaviour)copy).enabled = behaviour.enabled;
                }
                clone.Attach(copy);
                map[component] = copy;
                pairs.Add((component, copy));
            }
            foreach (Transform child in original.transform.children)
            {
                GameObject childClone = CloneTree(child.gameObject, map, pairs);
                childClone.transform.SetParent(clone.transform, false);
            }
            return clone;
        }

        static void CopyFields(object source, object target, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo field in SerializedFields(source.GetType()))
            {
                field.SetValue(target, Copy(field.GetValue(source), map));
            }
        }

        static object Copy(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object obj:
                    return map.TryGetValue(obj, out Object copy) ? copy : obj;
                case string _:
                    return value;
                case Array array:
                    Array arrayCopy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++)
                    {
                        arrayCopy.SetValue(Copy(array.GetValue(i), map), i);
                    }
                    return arrayCopy;
                case IList list:
                    IList listCopy = (IList)Activator.CreateInstance(list.GetType());
                    foreach (object item in list)
                    {
                        listCopy.Add(Copy(item, map));
                    }
                    return listCopy;
            }
            Type type = value.GetType();
            if (type.IsValueType)
            {
                return value;
            }
            object instance = New(type);
            CopyFields(value, instance, map);
            return instance;
        }
    }
}
