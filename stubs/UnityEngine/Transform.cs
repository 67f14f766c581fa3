// Stand-in for the Unity engine (UnityEngine.dll): transforms in 2D (position, z rotation and
// scale through the parents) and the prefab copy that Object.Instantiate makes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Transform : Component
    {
        [NonSerialized]
        internal List<Transform> children = new List<Transform>();
        [NonSerialized]
        private Transform parentValue;

        private Vector3 localPositionValue;
        private Quaternion localRotationValue = Quaternion.identity;
        private Vector3 localScaleValue = Vector3.one;

        public Vector3 localPosition
        {
            get { return localPositionValue; }
            set { localPositionValue = value; }
        }

        public Quaternion localRotation
        {
            get { return localRotationValue; }
            set { localRotationValue = value; }
        }

        public Vector3 localScale
        {
            get { return localScaleValue; }
            set { localScaleValue = value; }
        }

        public Transform parent
        {
            get { return parentValue; }
            set { SetParent(value); }
        }

        /// <summary>
        /// Keeps the world position and rotation, as Unity's SetParent does by default.
        /// </summary>
        public void SetParent(Transform newParent)
        {
            // Unity's SetParent also changes localScale to keep the world scale. This stub keeps
            // only world position and z rotation; localScale stays as it was.
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            AttachTo(newParent);
            position = worldPosition;
            rotation = worldRotation;
        }

        internal void AttachTo(Transform newParent)
        {
            if (parentValue != null)
            {
                parentValue.children.Remove(this);
            }
            parentValue = newParent;
            if (newParent != null)
            {
                newParent.children.Add(this);
            }
        }

        private Vector3 lossyScale
        {
            get
            {
                Vector3 scale = localScale;
                for (var p = parent; p != null; p = p.parent)
                {
                    scale = new Vector3(scale.x * p.localScale.x, scale.y * p.localScale.y, scale.z * p.localScale.z);
                }
                return scale;
            }
        }

        public Vector3 position
        {
            get { return parent == null ? localPosition : parent.TransformPoint(localPosition); }
            set { localPosition = parent == null ? value : parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            // Only the parent's and child's z angles are added; x and y turns are dropped, where
            // Unity composes full 3D rotations. Parent 270 and child 180 give Euler(0, 0, 450),
            // which wraps to 90.
            get { return parent == null ? localRotation : Quaternion.Euler(0, 0, parent.rotation.eulerAngles.z + localRotation.eulerAngles.z); }
            set { localRotation = parent == null ? value : Quaternion.Euler(0, 0, value.eulerAngles.z - parent.rotation.eulerAngles.z); }
        }

        private static Vector3 RotateZ(Vector3 v, float degrees)
        {
            double radians = degrees * Math.PI / 180;
            float cos = (float)Math.Cos(radians), sin = (float)Math.Sin(radians);
            return new Vector3(v.x * cos - v.y * sin, v.x * sin + v.y * cos, v.z);
        }

        private Vector3 TransformPoint(Vector3 point)
        {
            Vector3 scale = lossyScale;
            return position + RotateZ(new Vector3(point.x * scale.x, point.y * scale.y, point.z * scale.z), rotation.eulerAngles.z);
        }

        private Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 scale = lossyScale;
            Vector3 local = RotateZ(point - position, -rotation.eulerAngles.z);
            return new Vector3(local.x / scale.x, local.y / scale.y, local.z / scale.z);
        }
    }

    /// <summary>
    /// The copy behind Object.Instantiate: each object and component of the hierarchy anew, their
    /// serialized fields copied, references inside the hierarchy pointed at the copies.
    /// </summary>
    internal static class Prefabs
    {
        internal static Dictionary<Object, Object> CopyHierarchy(GameObject source)
        {
            var map = new Dictionary<Object, Object>();
            var pairs = new List<(Component, Component)>();
            CreateCopies(source, null, map, pairs);
            foreach (var (original, copy) in pairs)
            {
                for (var type = original.GetType(); type != typeof(Component); type = type.BaseType)
                {
                    bool engineType = type.Assembly == typeof(Object).Assembly;
                    foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (engineType ? !field.IsNotSerialized : IsSerialized(field))
                        {
                            field.SetValue(copy, CopyValue(field.GetValue(original), map));
                        }
                    }
                }
            }
            return map;
        }

        private static void CreateCopies(GameObject original, Transform parent, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            var copy = new GameObject(original.name, false);
            copy.activeSelfValue = parent == null ? false : original.activeSelf;
            map[original] = copy;
            foreach (var component in original.components)
            {
                var componentCopy = copy.Attach(component.GetType());
                map[component] = componentCopy;
                pairs.Add((component, componentCopy));
            }
            copy.transform.AttachTo(parent);
            foreach (var child in original.transform.children)
            {
                CreateCopies(child.gameObject, copy.transform, map, pairs);
            }
        }

        /// <summary>
        /// Unity's rule: public or [SerializeField], not static, not [NonSerialized], no delegate.
        /// </summary>
        internal static bool IsSerialized(FieldInfo field)
        {
            return (field.IsPublic || field.IsDefined(typeof(SerializeField))) && !field.IsNotSerialized && !field.IsInitOnly
                && !typeof(Delegate).IsAssignableFrom(field.FieldType);
        }

        private static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object engineObject:
                    return map.TryGetValue(engineObject, out var mapped) ? mapped : engineObject;
                case string _:
                    return value;
                case Delegate _:
                    return null;
                case Array array:
                    var arrayCopy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++)
                    {
                        arrayCopy.SetValue(CopyValue(array.GetValue(i), map), i);
                    }
                    return arrayCopy;
                case IList list when value.GetType().IsGenericType:
                    var listCopy = (IList)Activator.CreateInstance(value.GetType());
                    foreach (var item in list)
                    {
                        listCopy.Add(CopyValue(item, map));
                    }
                    return listCopy;
            }
            var type = value.GetType();
            if (type.IsValueType || !type.IsSerializable)
            {
                return value;
            }
            var copy = RuntimeHelpers.GetUninitializedObject(type);
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (var field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    field.SetValue(copy, IsSerialized(field) ? CopyValue(field.GetValue(value), map) : field.GetValue(value));
                }
            }
            return copy;
        }
    }
}
