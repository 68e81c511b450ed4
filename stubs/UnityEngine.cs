// Stand-in for the Unity engine (UnityEngine.dll), the host that can't be had here. It holds only
// the members that hand_control, NodesCon and the example call: a scene of GameObjects, their
// components and transforms, named placeholder textures and sounds, a speaker that prints, and a
// clock that the example sets each frame. There is no renderer, physics or sound device.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }
    }

    public class Object
    {
        /// <summary>The GameObjects in the scene, in the order they were made.</summary>
        internal static readonly List<GameObject> scene = new List<GameObject>();

        public string name;

        /// <summary>The object leaves the scene: Find and FindGameObjectWithTag no longer see it.</summary>
        public static void Destroy(Object obj)
        {
            scene.Remove(obj as GameObject);
        }

        /// <summary>Every object of type T in the scene: GameObjects and their components.</summary>
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return scene.Cast<Object>().Concat(scene.SelectMany(o => o.components)).OfType<T>().ToArray();
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();

        public string tag = "Untagged";

        public readonly Transform transform;

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            scene.Add(this);
        }

        public GameObject gameObject { get { return this; } }

        public Renderer renderer { get { return GetComponent<Renderer>(); } }

        public T GetComponent<T>() where T : Component
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public static GameObject Find(string name)
        {
            return scene.FirstOrDefault(o => o.name == name);
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            return scene.FirstOrDefault(o => o.tag == tag);
        }

        /// <summary>
        /// Calls the method of that name, private or public, on each component that has one, with
        /// value as its argument when it takes one, as the engine calls Start, Update and
        /// OnCollisionEnter.
        /// </summary>
        public void SendMessage(string methodName, object value = null)
        {
            foreach (Component component in components.ToArray())
            {
                MethodInfo method = component.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (method != null)
                {
                    method.Invoke(component, method.GetParameters().Length == 0 ? null : new[] { value });
                }
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform { get { return gameObject.transform; } }

        public AudioSource audio { get { return gameObject.GetComponent<AudioSource>(); } }
    }

    public class Behaviour : Component
    {
    }

    public class MonoBehaviour : Behaviour
    {
    }

    public class Transform : Component
    {
        public Vector3 position;

        /// <summary>Euler angles in degrees, applied about z, then x, then y, as Unity does.</summary>
        public Vector3 localEulerAngles;

        /// <summary>The same as position: nothing in the scene is parented.</summary>
        public Vector3 localPosition
        {
            get { return position; }
            set { position = value; }
        }

        /// <summary>Moves along the object's own axes, turned by its localEulerAngles (Space.Self).</summary>
        public void Translate(float x, float y, float z)
        {
            double toRadians = Math.PI / 180;
            double ax = localEulerAngles.x * toRadians, ay = localEulerAngles.y * toRadians, az = localEulerAngles.z * toRadians;
            // About z.
            double x1 = x * Math.Cos(az) - y * Math.Sin(az);
            double y1 = x * Math.Sin(az) + y * Math.Cos(az);
            // About x.
            double y2 = y1 * Math.Cos(ax) - z * Math.Sin(ax);
            double z2 = y1 * Math.Sin(ax) + z * Math.Cos(ax);
            // About y.
            double x3 = x1 * Math.Cos(ay) + z2 * Math.Sin(ay);
            double z3 = -x1 * Math.Sin(ay) + z2 * Math.Cos(ay);
            position = new Vector3((float)(position.x + x3), (float)(position.y + y2), (float)(position.z + z3));
        }
    }

    public class Renderer : Component
    {
        public Material material = new Material();
    }

    public class Material : Object
    {
        private readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

        public void SetTexture(string propertyName, Texture texture)
        {
            textures[propertyName] = texture;
        }

        /// <summary>The texture last set under propertyName, or null.</summary>
        public Texture GetTexture(string propertyName)
        {
            return textures.GetValueOrDefault(propertyName);
        }
    }

    /// <summary>A blank placeholder: there are no image files.</summary>
    public class Texture : Object
    {
    }

    /// <summary>A named placeholder: there are no sound files.</summary>
    public class AudioClip : Object
    {
    }

    /// <summary>The speaker's stand-in: each sound played is one printed line that names the clip.</summary>
    public class AudioSource : Behaviour
    {
        public void PlayOneShot(AudioClip clip)
        {
            Console.WriteLine("sound: " + clip.name);
        }
    }

    public static class Time
    {
        /// <summary>Seconds since the scene started; the example sets it at each frame.</summary>
        public static float time { get; set; }
    }

    public class Collision
    {
        public readonly GameObject gameObject;

        public Collision(GameObject gameObject)
        {
            this.gameObject = gameObject;
        }
    }
}
