// Stand-in for Unity's UI, scene, analytics, video and event-system modules (UnityEngine.UI,
// UnityEngine.SceneManagement, UnityEngine.Analytics, UnityEngine.Video, UnityEngine.EventSystems,
// UnityEngine.Events): components that hold what the screen shows and call back on a tap.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
    /// <summary>
    /// Listeners added at run time, and persistent calls (an object's method by name, with its
    /// arguments) as a scene holds them; cloning an object points its calls at the clone.
    /// </summary>
    public class UnityEvent
    {
        readonly List<Action> listeners = new List<Action>();
        readonly List<(Object target, string method, object[] args)> calls = new List<(Object, string, object[])>();
        public void AddListener(Action a) => listeners.Add(a);
        public void AddPersistentListener(Object target, string method, params object[] args) => calls.Add((target, method, args));

        public void Invoke()
        {
            foreach (var a in listeners.ToList()) a();
            foreach (var (target, method, args) in calls.ToList())
                target.GetType().GetMethods().First(m => m.Name == method && m.GetParameters().Length == args.Length).Invoke(target, args);
        }

        internal UnityEvent Remapped(Dictionary<Object, Object> map)
        {
            var copy = new UnityEvent();
            copy.listeners.AddRange(listeners);
            foreach (var (target, method, args) in calls)
                copy.calls.Add((map.TryGetValue(target, out var t) ? t : target, method, args));
            return copy;
        }
    }

    public class UnityEvent<T>
    {
        readonly List<Action<T>> listeners = new List<Action<T>>();
        public void AddListener(Action<T> a) => listeners.Add(a);
        public void Invoke(T v) { foreach (var a in listeners.ToList()) a(v); }
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData { }

    /// <summary>A component that a tap on its object reaches.</summary>
    public interface IPointerClickHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public class UIBehaviour : MonoBehaviour { }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public struct UIVertex
    {
        public Vector3 position;
        public Color color;
    }

    public class VertexHelper
    {
        internal readonly List<UIVertex> vertices = new List<UIVertex>();
        public int currentVertCount => vertices.Count;
        public void PopulateUIVertex(ref UIVertex vertex, int i) => vertex = vertices[i];
        public void SetUIVertex(UIVertex vertex, int i) => vertices[i] = vertex;
    }

    public class Graphic : EventSystems.UIBehaviour
    {
        public Color color = Color.white;
        public List<UIVertex> vertices = new List<UIVertex>();
        public RectTransform rectTransform => (RectTransform)transform;

        internal void ResetMesh() { vertices = new List<UIVertex>(); }

        /// <summary>Rebuilds the mesh and lets the object's mesh effects modify it.</summary>
        public void SetVerticesDirty()
        {
            var vh = new VertexHelper();
            FillMesh(vh);
            foreach (var effect in gameObject.GetComponents<BaseMeshEffect>()) effect.ModifyMesh(vh);
            vertices = vh.vertices.ToList();
        }

        protected virtual void FillMesh(VertexHelper vh)
        {
            Rect r = rectTransform.rect;
            AddQuad(vh, r.x, r.y, r.width, r.height);
        }

        protected void AddQuad(VertexHelper vh, float x, float y, float w, float h)
        {
            vh.vertices.Add(new UIVertex { position = new Vector3(x, y + h), color = color });
            vh.vertices.Add(new UIVertex { position = new Vector3(x + w, y + h), color = color });
            vh.vertices.Add(new UIVertex { position = new Vector3(x + w, y), color = color });
            vh.vertices.Add(new UIVertex { position = new Vector3(x, y), color = color });
        }
    }

    public class Text : Graphic
    {
        public string text = "";
        public int fontSize = 14;

        /// <summary>One quad a visible character, side by side.</summary>
        protected override void FillMesh(VertexHelper vh)
        {
            Rect r = rectTransform.rect;
            float x = r.x;
            foreach (char ch in text ?? "")
            {
                if (!char.IsWhiteSpace(ch)) AddQuad(vh, x, r.y, fontSize * 0.6f, fontSize);
                x += fontSize * 0.6f;
            }
        }
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1;
    }

    public class RawImage : Graphic
    {
        public Texture texture;
    }

    public abstract class BaseMeshEffect : EventSystems.UIBehaviour
    {
        public Graphic graphic => GetComponent<Graphic>();
        public abstract void ModifyMesh(VertexHelper vh);
    }

    public class Selectable : EventSystems.UIBehaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        public UnityEvent onClick = new UnityEvent();
    }

    public class Slider : Selectable
    {
        public float minValue = 0, maxValue = 1;
        float value_;
        public float value
        {
            get => value_;
            set => value_ = Math.Clamp(value, minValue, maxValue);
        }
    }

    public class Toggle : Selectable
    {
        bool isOn_;
        ToggleGroup group_;

        public ToggleGroup group
        {
            get => group_;
            set { group_?.toggles.Remove(this); group_ = value; group_?.toggles.Add(this); }
        }

        /// <summary>Turning one on turns the others of its group off.</summary>
        public bool isOn
        {
            get => isOn_;
            set
            {
                if (isOn_ == value) return;
                isOn_ = value;
                if (value && group_ != null)
                    foreach (var t in group_.toggles.Where(t => t != this)) t.isOn = false;
            }
        }
    }

    public class ToggleGroup : EventSystems.UIBehaviour
    {
        internal readonly List<Toggle> toggles = new List<Toggle>();
        public void SetAllTogglesOff() { foreach (var t in toggles.ToList()) t.isOn = false; }
        public IEnumerable<Toggle> ActiveToggles() => toggles.Where(t => t.isOn);
    }

    public class InputField : Selectable
    {
        public string text = "";
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public static class SceneManager
    {
        /// <summary>Build index 0 is the game scene.</summary>
        public static readonly List<string> scenesInBuild = new List<string> { "Dama", "Menu" };

        public static void LoadScene(int index) => LoadScene(scenesInBuild[index]);

        /// <summary>At the end of the frame, as Unity does: the current scene goes, the named one is built.</summary>
        public static void LoadScene(string name, LoadSceneMode mode = LoadSceneMode.Single)
        {
            Engine.Post(() =>
            {
                if (mode == LoadSceneMode.Single) Engine.Clear();
                if (Engine.onLoadScene != null) Engine.onLoadScene(name);
                else Debug.LogError("Scene '" + name + "' couldn't be loaded");
            });
        }
    }
}

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        public static void CustomEvent(string name, IDictionary<string, object> data)
        {
            Debug.Log("Analytics " + name + " " + string.Join(",", data.Select(p => p.Key + "=" + p.Value)));
        }
    }
}

namespace UnityEngine.Video
{
    public class VideoPlayer : Behaviour { public string url; }
}

namespace UnityEngine.Networking
{
    /// <summary>The scripts import this namespace and use none of it.</summary>
    internal static class Unused { }
}
