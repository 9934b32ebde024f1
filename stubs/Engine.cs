// Stand-in for the Unity engine and its UI: the members this project calls. Its renderer is the console:
// at the end of a frame, Screen.Render prints what changed on screen.
using System.Buffers.Binary;
using System.Collections.Concurrent;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
  public class Object
  {
    public static T FindObjectOfType<T>() where T : Object =>
      GameObject.all.Select(g => g.GetComponent<T>()).FirstOrDefault(c => c != null);

    /// <summary>A clone's fields point at the clone's own components.</summary>
    public static GameObject Instantiate(GameObject original)
    {
      var copy = new GameObject(original.name + "(Clone)") { activeSelf = original.activeSelf };
      var copies = original.components.Skip(1).ToDictionary(c => (object)c, c => c.Copy(copy));
      foreach (var component in copies.Values)
        foreach (var field in component.GetType().GetFields())
          if (field.GetValue(component) is Component part && copies.TryGetValue(part, out var own)) field.SetValue(component, own);
      return copy;
    }

    /// <summary>
    /// Removal from the list is immediate and the components stay usable; Unity defers destruction
    /// until the end of the current frame.
    /// </summary>
    public static void Destroy(GameObject gameObject) => GameObject.all.Remove(gameObject);
  }

  public class Component : Object
  {
    public GameObject gameObject;
    public Transform transform => gameObject.transform;
    public T GetComponent<T>() => gameObject.GetComponent<T>();

    internal Component Copy(GameObject copy)
    {
      var own = (Component)MemberwiseClone();
      own.gameObject = copy;
      copy.components.Add(own);
      return own;
    }
  }

  public class MonoBehaviour : Component { }

  public class Transform : Component
  {
    public Transform parent;
  }

  public class GameObject : Object
  {
    public static readonly List<GameObject> all = new();
    public string name;
    public bool activeSelf { get; internal set; } = true;
    internal readonly List<Component> components = new();

    public GameObject(string name)
    {
      this.name = name;
      AddComponent(typeof(Transform));
      all.Add(this);
    }

    public Transform transform => (Transform)components[0];
    public GameObject gameObject => this;
    /// <summary>
    /// Inactive objects are found too, unlike Unity, whose GameObject.Find returns only active
    /// ones.
    /// </summary>
    public static GameObject Find(string name) => all.Find(g => g.name == name);
    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
    public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

    public Component AddComponent(Type type)
    {
      var component = (Component)Activator.CreateInstance(type);
      component.gameObject = this;
      components.Add(component);
      return component;
    }

    /// <summary>
    /// Only the flag and the printed line change; Unity would also call OnEnable or OnDisable on
    /// the object's scripts.
    /// </summary>
    public void SetActive(bool value)
    {
      activeSelf = value;
      Screen.Show(this, name + (value ? ": shown" : ": hidden"));
    }

    public void SendMessage(string methodName, object value = null)
    {
      foreach (var component in components.ToList())
      {
        var method = component.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        try { method?.Invoke(component, method.GetParameters().Length == 0 ? null : new[] { value }); }
        catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
      }
    }

    /// <summary>The engine's own calls, such as Start and Update.</summary>
    public static void SendMessageToAll(string methodName, object value = null)
    {
      // Every object gets the message whether active or not, whereas Unity calls Update and its
      // other event methods only on active objects with enabled scripts.
      foreach (var gameObject in all.ToList()) gameObject.SendMessage(methodName, value);
    }
  }

  /// <summary>Unity runs what follows an awaited call on its main thread, between frames.</summary>
  public class UnitySynchronizationContext : SynchronizationContext
  {
    readonly BlockingCollection<(SendOrPostCallback call, object state)> posted = new();
    int running;
    public override void Post(SendOrPostCallback d, object state) => posted.Add((d, state));
    public override void OperationStarted() => Interlocked.Increment(ref running);
    public override void OperationCompleted() => Interlocked.Decrement(ref running);

    /// <summary>Runs posted work until no async call is left, or none has answered for ten seconds.</summary>
    public void RunUntilIdle()
    {
      while ((running > 0 || posted.Count > 0) && posted.TryTake(out var work, 10000))
      {
        try { work.call(work.state); }
        catch (Exception e) { Debug.LogException(e); }
      }
    }
  }

  public static class Screen
  {
    public static int sleepTimeout;
    static readonly Dictionary<object, string> changes = new();
    public static void Show(object shown, string line) => changes[shown] = line;

    public static void Render()
    {
      foreach (var line in changes.Values) Console.WriteLine(line);
      changes.Clear();
    }
  }

  public static class SleepTimeout { public const int NeverSleep = -1; }
  public enum KeyCode { Escape }

  public static class Input
  {
    public static readonly HashSet<KeyCode> down = new();
    public static bool GetKeyDown(KeyCode key) => down.Contains(key);
  }

  public static class Application
  {
    public static bool quitting;
    public static void Quit() => quitting = true;
  }

  public static class Debug
  {
    public static void LogException(Exception e) => Console.WriteLine(e.GetType().Name + ": " + e.Message);
  }

  public static class JsonUtility
  {
    public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, new JsonSerializerOptions { IncludeFields = true });
  }

  public class SpaceAttribute : Attribute { }

  public class HeaderAttribute : Attribute
  {
    public HeaderAttribute(string header) { }
  }

  public record struct Color(float r, float g, float b, float a);
  public record struct Rect(float x, float y, float width, float height);
  public record struct Vector2(float x, float y);

  public class Texture2D(int width, int height) : Object
  {
    public int width = width, height = height;

    /// <summary>Only the size is read, from the PNG header.</summary>
    public bool LoadImage(byte[] data)
    {
      // Only a PNG header is accepted and no pixels are decoded, while Unity's LoadImage also
      // reads JPG data.
      if (data.Length < 24 || !data.AsSpan(0, 8).SequenceEqual(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 })) return false;
      width = BinaryPrimitives.ReadInt32BigEndian(data.AsSpan(16));
      height = BinaryPrimitives.ReadInt32BigEndian(data.AsSpan(20));
      return true;
    }
  }

  public class Sprite : Object
  {
    public Rect rect;
    public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { rect = rect };
  }
}

namespace UnityEngine.UI
{
  public class Text : Component
  {
    string shown = "";
    public string text { get => shown; set { shown = value; Screen.Show(this, gameObject.name + ": " + value); } }
  }

  public class InputField : Component
  {
    public string text = "";
  }

  public class Image : Component
  {
    Sprite shown;
    public Sprite sprite { get => shown; set { shown = value; Screen.Show(this, $"{gameObject.name}: sprite {value.rect.width}x{value.rect.height}"); } }
  }

  public class Button : Component
  {
    ColorBlock shown;
    public ColorBlock colors { get => shown; set { shown = value; Screen.Show(this, gameObject.name + " colours: " + value.normalColor); } }
  }

  public struct ColorBlock
  {
    public Color normalColor;
  }
}
